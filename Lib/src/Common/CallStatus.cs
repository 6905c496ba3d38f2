/*
 * Lists call states; TALKING shares value 0 with CONNECTED, so the two compare equal.
 */
namespace Lib.Common
{
    public enum CallStatus
    {
        CONNECTED = 0,
        TALKING = CONNECTED,
        IDLE = 1,
        HOLD = 2,
        HELD = 3,
        INCOMING = 4,
        OUTGOING = 5,
        ALERTING = 6,
        FORWARDED = 7,
		UNKNOWN = 8,
        CONNECTING = 9
    }
}
