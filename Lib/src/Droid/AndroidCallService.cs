/*
 * Android side of calling, filling in the platform hooks of the shared CallService base. The
 * constructor points the incoming-call listener's handlers at this instance, then starts and binds
 * the background call service. Once the connection reports the binder, it is kept in Binder.
 * StartCallBackground, CallStatusCallback and StopCallBackground drive the foreground notification
 * through that binder. Mobile calls go out as a telecom call intent, and the CallPhone permission
 * is requested first when it is missing. Most methods re-resolve the current activity from the
 * container first, so they act on whatever activity is current at that moment.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V4.App;
using Android.OS;
using Lib.Common;
using Lib.Common.Enums;
using Lib.Droid.Models;
using Lib.Common.Contracts;
using Android.Telephony;
using Java.Interop;
using Android.Graphics;
using Android.Telecom;
using Lib.Common.Calling;
using Lib.Droid.Permissions;

namespace Lib.Droid
{
    /// <summary>
    /// Service for making calls with
    /// </summary>
    public class AndroidCallService : Lib.Common.Calling.CallService, ICallService
    {
        /// <summary>
        /// Replaced by RefreshContext in most methods; the cast requires the container's Context to
        /// be an Activity.
        /// </summary>
        Activity context;
        Type callRatingActivityType;
        Type callScreenActivityType;
        IContactsProvider contactsprovider;
        AndroidBackgroundCallServiceConnection serviceConnection;
        /// <summary>
        /// Written by AndroidBackgroundCallServiceConnection when the binding completes.
        /// </summary>
        public AndroidBackgroundCallService.AndroidBackgroundCallServiceBinder Binder { get; set; }

        Lib.Droid.Permissions.IPermissionManager permissionManager;

        protected override bool IsAllowedToCallNative
        {
            get
            {
                return permissionManager.HasPermission(Android.Manifest.Permission.CallPhone);
            }
        }

        protected override bool IsMicrophoneEnabled
        {
            get
            {
                return permissionManager.HasPermission(Android.Manifest.Permission.RecordAudio);
            }
        }

        protected override void ShowMicrophoneError()
        {
            navigator.ShowSingleButtonDialog(translator.GetString("error_callnotpossible"), translator.GetString("rationale_microphone"), translator.GetString("btn_ok"));
        }

        public AndroidCallService(Type callScreenActivityType, Type callRatingActivityType)
        {
            this.context = (Activity)IoC.Current.Resolve<Context>();
            this.callRatingActivityType = callRatingActivityType;
            this.callScreenActivityType = callScreenActivityType;

            contactsprovider = IoC.Current.Resolve<IContactsProvider>();

            // These handlers are static members of IncomingCallListener, so constructing another
            // AndroidCallService redirects them to the newer instance.
            IncomingCallListener.IncomingCallHandler = HandleIncomingCallDetected;
            IncomingCallListener.IncomingCallPickedUpHandler = HandleIncomingCallPickedUp;
            IncomingCallListener.IncomingCallEndedHandler = HandleIncomingCallEnded;

            Intent serviceIntent = new Intent(context, typeof(AndroidBackgroundCallService));
            // The service is started as well as bound, so it keeps running after the binding is
            // released, until it stops itself.
            context.StartService(serviceIntent);

            serviceConnection = new AndroidBackgroundCallServiceConnection(this);
            // Binding is asynchronous; Binder stays null until the connection callback runs, and
            // the background methods skip it until then. It is bound through the application, so it
            // outlives the activity current now.
            context.ApplicationContext.BindService(serviceIntent, serviceConnection, Bind.AutoCreate);

            permissionManager = IoC.Current.Resolve<IPermissionManager>();
        }

        protected override void CallViaMobile(string phoneNumber)
        {
            RefreshContext();
            // Reached from the confirm dialog's button, this pops and closes that dialog. The
            // navigator's own dismiss after the action then finds it already gone and does
            // nothing.
            navigator.DismissDialog();

            if (permissionManager.HasPermission(Android.Manifest.Permission.CallPhone))
            {
                SendCallViaMobileIntent(phoneNumber);
            }
            else
            {
                var fragment = IoC.Current.Resolve<Android.Support.V4.App.Fragment>();
                // The number is captured in this action, which is registered before the request so
                // that the permission result can place the call.
                permissionManager.AddPostPermissionAction(Android.Manifest.Permission.CallPhone, () => {
                    SendCallViaMobileIntent(phoneNumber);
                });
                permissionManager.AskPermission(fragment, Android.Manifest.Permission.CallPhone);
            }
        }

       private void SendCallViaMobileIntent(string phoneNumber)
        {
            // ACTION_CALL with a tel: URI places the call directly without showing a dialer, which
            // is why CallPhone is checked first.
            Intent callIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + phoneNumber));

            // SetPackage restricts the intent to the system call component, so no other app that
            // handles call intents is offered. That component is com.android.server.telecom from
            // Lollipop on and com.android.phone before.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                callIntent.SetPackage("com.android.server.telecom");
            else
                callIntent.SetPackage("com.android.phone");

            context.StartActivity(callIntent);
        }

        protected override void ConfirmCallingViaMobile(string phoneNumber)
        {
            ShowDialog(phoneNumber);
        }

        protected override void InitiateCallOnCallScreen(string phoneNumber)
        {
            RefreshContext();
            Intent callScreenIntent = new Intent(context, this.callScreenActivityType);
            context.StartActivity(callScreenIntent);
        }

        protected override void ShowCallRatingScreen()
        {
            RefreshContext();
            context.StartActivity(this.callRatingActivityType);
        }

        public override string GetVoiceMailNumber()
        {
            RefreshContext();
            // Read through the application context rather than the refreshed activity.
            // VoiceMailNumber can be null when the device has none.
            TelephonyManager tMgr = (TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);
            return tMgr.VoiceMailNumber;
        }

        private void RefreshContext()
        {
            this.context = (Activity)IoC.Current.Resolve<Context>();
        }

        protected override void AddCallToRecentCalls(string phoneNumber, DateTime date, int duration, CallType callType)
        {
            RefreshContext();

            // The contact lookup and insert are posted to the UI thread, so RefreshRecents below
            // is set at once, possibly before the call has been added.
            context.RunOnUiThread(() => {
                Contact? contact = contactsprovider.GetContactByPhoneNumber(phoneNumber);

                string name = null;

                if (contact != null)
                {
                    // Contact is a nullable struct, hence .Value. An unknown number leaves Name
                    // null.
                    name = contact.Value.DisplayName;
                }

                var call = new RecentCall { Date = date, Duration = duration, PhoneNumber = phoneNumber, Name = name, Label = "Talbetor", Type = callType };

                contactsprovider.AddRecentCall(call);
            });

            AndroidContactsProvider.RefreshRecents = true;
        }

        public override string GetLastCalledNumber()
        {
            // Takes the first outgoing entry in the order the provider returns them. An empty
            // number counts as no call and yields null.
            RecentCall lastCall = contactsprovider.GetRecentCalls(false).FirstOrDefault(o => o.Type == CallType.OUTGOING);
            if (lastCall != null && lastCall.PhoneNumber != "")
            {
                return lastCall.PhoneNumber;
            }

            return null;
        }

        void ShowDialog(string phoneNumber)
        {
            RefreshContext();

            if (ViaMobileEnabled)
            {
                // The positive button leads to CallViaMobile, which still checks the CallPhone
                // permission before dialing.
                navigator.ShowTwoButtonDialog(translator.GetString("error_callnotpossible"), translator.GetString("error_cannotcallnumber"), translator.GetString("error_callviamobile"), translator.GetString("btn_cancel"),
                    () => CallViaMobile(phoneNumber));
            }
            else
            {
                navigator.ShowSingleButtonDialog(translator.GetString("error_callnotpossible"), translator.GetString("error_cannotcallnumber"), translator.GetString("btn_ok"));
            }
        }

        protected override void StartCallBackground()
        {
            RefreshContext();

            if (Binder != null)
            {
                // ShowNotification builds its intents from this static, so it is set first.
                AndroidBackgroundCallService.CallScreenActivityType = callScreenActivityType;
                Binder.Service.ShowNotification(translator.GetString("callstatus_connecting"), false);
            }
        }

        protected override void StopCallBackground()
        {
            RefreshContext();

            if (Binder != null)
            {
                Binder.Service.HideNotification();
            }
            // Cancels id 1, the id the background service passes to StartForeground, so the
            // notification goes away even when Binder is still null.
            NotificationManager notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(1);
        }

        protected override void CallStatusCallback(Lib.Common.CallStatusResponse response)
        {
            // The base handling runs before the notification update.
            base.CallStatusCallback(response);

            // Update backgroundservice status to call connected
            if (response.CurrentStatus == CallStatus.CONNECTED && response.PreviousStatus == CallStatus.ALERTING)
            {
                if (Binder != null)
                {
                    Binder.Service.ShowNotification(translator.GetString("callstatus_connected"), true);
                }
            }
        }

        public string LastBSSID { set => lastBssid = value; }
        private string lastBssid;

        protected override void PlayHandoverSound()
        {
            IAndroidSoundPlayer soundplayer = IoC.Current.Resolve<IAndroidSoundPlayer>();
            soundplayer.PlayHandoverSound();
        }
    }
}
