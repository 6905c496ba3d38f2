/*
 * Waits for the binding of the background call service to complete, then hands its binder to the
 * AndroidCallService that created this connection. A binder of any other type is ignored, and a
 * disconnect throws NotSupportedException.
 */
using System;
using Android.Content;
using Android.OS;

namespace Lib.Droid
{
    class AndroidBackgroundCallServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public AndroidCallService callService;

        public AndroidBackgroundCallServiceConnection(AndroidCallService callService)
        {
            this.callService = callService;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // The as-cast gives null for any other binder type, and Binder then stays unset.
            var binder = service as AndroidBackgroundCallService.AndroidBackgroundCallServiceBinder;
            if (binder != null)
            {
                callService.Binder = binder;
                //binder only has one connection in our service. it's fine to set it's value here.
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            throw new NotSupportedException();
        }
    }
}
