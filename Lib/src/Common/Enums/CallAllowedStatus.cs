/*
 * Values start at 1, so the default 0 matches no member.
 */
namespace Lib.Common.Enums
{
    public enum CallAllowedStatus
    {
        VIA_TALBETOR = 1, VIA_MOBILE, VIA_MOBILE_CONFIRM, CANCELLED
    };
}
