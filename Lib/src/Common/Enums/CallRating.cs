/*
 * Each rating's value equals its number; NO_RATING is 255, outside 1–5.
 */
namespace Lib.Common.Enums
{
    public enum CallRating
    {
        FIVE = 5,
        FOUR = 4,
        THREE = 3,
        TWO = 2,
        ONE = 1,
        NO_RATING = 255
    }
}
