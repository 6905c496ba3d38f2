/*
 * Plain data holder for a call's current and previous CallStatus, along with integer SIP cause and
 * status values.
 */
using Lib;
namespace Lib.Common {
    public class CallStatusResponse
    {
        public CallStatus CurrentStatus
        {
            get; set;
        }
        public CallStatus PreviousStatus
        {
            get; set;
        }
        public int SipCause
        {
            get; set;
        }
        public int SipStatus
        {
            get; set;
        }
    }

}
