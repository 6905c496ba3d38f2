/*
 * Ends the current call whenever this broadcast arrives, using the call service from the IoC
 * container.
 */
using Android.Content;
using Lib.Common;

namespace Lib.Droid
{
    public class DisconnectCallReceiver : BroadcastReceiver
    {
        private AndroidCallService _callService;

        public override void OnReceive(Context context, Intent intent)
        {
            // The service is resolved on first use and kept; if none is registered yet the
            // broadcast does nothing.
            if (_callService == null && IoC.Current.CanResolve<ICallService>())
            {
                _callService = (AndroidCallService)IoC.Current.Resolve<ICallService>();
            }
            _callService?.FinishCall();
        }
    }
}
