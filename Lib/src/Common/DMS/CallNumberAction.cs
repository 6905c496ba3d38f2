/*
 * Values are explicit, so order is irrelevant: CALL is 1, CANCEL_POPUP 4.
 */
namespace Lib.Common.DMS
{
    public enum CallNumberAction
    {
        REDIRECT = 2,
        REDIRECT_POPUP = 3,
        CALL = 1,
        CANCEL_POPUP = 4
    }
}
