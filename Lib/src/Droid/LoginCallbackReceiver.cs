/*
 * Wraps each login status broadcast in an AndroidLoginCallbackResult and passes it to the
 * registered login callbacks.
 */
using Android.Content;
using Lib.Common;

namespace Lib.Droid
{
    public class LoginCallbackReceiver : AndroidCallbackReceiver<LoginCallbackResult>
    {
        public override void OnReceive(Context context, Intent intent)
        {
            AndroidLoginCallbackResult result = new AndroidLoginCallbackResult(intent);

            PostCallbacks(result);
        }
    }
}
