/*
 * Explicit values 1–5, so the default 0 names no call type.
 */
namespace Lib.Common.Enums
{
    public enum CallType
    {
        INCOMING = 1,
        OUTGOING = 2,
        MISSED = 3,
        VOICEMAIL = 4,
        CANCELLED = 5
    }
}
