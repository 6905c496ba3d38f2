/*
 * Turns a login status broadcast intent into a LoginCallbackResult by mapping the integer
 * "new_status" and "reason" extras to enum values; LoginCallbackReceiver creates one for each
 * broadcast it receives.
 */
using Android.Content;
using Lib.Common;

namespace Lib.Droid
{
    class AndroidLoginCallbackResult : LoginCallbackResult
    {
        public LoginCallbackStatus Status { get; set; }
        public LoginCallbackReason Reason { get; set; }

        public AndroidLoginCallbackResult(Intent intent)
        {
            // Missing extras read as -1, which matches no status branch and maps the reason to
            // NULL.
            int newStatus = intent.GetIntExtra("new_status", -1);
            int reason = intent.GetIntExtra("reason", -1);
            // Only 1, 2 and 3 are mapped; any other status, including a missing one, leaves Status
            // at the enum's zero value.
            if (2 == newStatus)
            {
                Status = LoginCallbackStatus.DISCONNECTED;
            }
            else if (1 == newStatus)
            {
                Status = LoginCallbackStatus.CONNECTED;
            }
            else if (3 == newStatus)
            {
                Status = LoginCallbackStatus.CONNECTING;
            }
            // Codes not listed, such as 4, leave Reason at the enum's zero value rather than
            // UNKNOWN; 6 is the only code mapped to UNKNOWN.
            switch (reason)
            {
                case -1:
                    this.Reason = LoginCallbackReason.NULL;
                    break;
                case 27:
                    this.Reason = LoginCallbackReason.ACCESSTOKEN_EXPIRED;
                    break;
                case 26:
                    this.Reason = LoginCallbackReason.ACCESSTOKEN_INVALID;
                    break;
                case 28:
                    this.Reason = LoginCallbackReason.APPKEY_INVALID;
                    break;
                case 0:
                    this.Reason = LoginCallbackReason.AUTH_FAILED;
                    break;
                case 1:
                    this.Reason = LoginCallbackReason.CONNCET_ERR;
                    break;
                case 2:
                    this.Reason = LoginCallbackReason.SERVER_BUSY;
                    break;
                case 5:
                    this.Reason = LoginCallbackReason.SRV_FORCE_LOGOUT;
                    break;
                case 6:
                    this.Reason = LoginCallbackReason.UNKNOWN;
                    break;
                case 14:
                    this.Reason = LoginCallbackReason.UNREG_USER;
                    break;
                case 3:
                    this.Reason = LoginCallbackReason.WRONG_LOCAL_TIME;
                    break;
            }
        }
    }
}
