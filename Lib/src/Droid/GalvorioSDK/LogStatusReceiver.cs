/*
 * Maps log upload result broadcasts to LogStatus values and passes each to the registered
 * callbacks.
 */
using Android.Content;
using Lib.Common;

namespace Lib.Droid.GalvorioSDK
{
    class LogStatusReceiver : AndroidCallbackReceiver<LogStatus>
    {
        public override void OnReceive(Context context, Android.Content.Intent intent)
        {
            // A missing extra gives -1, which falls to default and reports UNKNOWN, not FAILED;
            // only 900 reports SUCCESS.
            int uploadResult = intent.GetIntExtra("upload_result", -1);
            LogStatus status = LogStatus.FAILED;
            switch (uploadResult)
            {
                case 1:
                    status = LogStatus.FAILED;
                    break;
                case 2:
                    status = LogStatus.TIMEOUT;
                    break;
                case 900:
                    status = LogStatus.SUCCESS;
                    break;
                default:
                    status = LogStatus.UNKNOWN;
                    break;
            }
            PostCallbacks(status);
        }
    }
}
