/*
 * A bound Android service that holds a foreground notification while a call runs. The call service
 * starts it, binds to it, and reaches the instance through the nested binder. It calls
 * ShowNotification to move the service into the foreground, with a notification that reopens the
 * call screen and carries an end-call button, and HideNotification to leave the foreground again.
 * The static CallScreenActivityType must be set before ShowNotification, because both intents are
 * built from it. The static Calling flag tells whether a notification is up.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Graphics;
using Lib.Common;
using Android.Media;
using Lib.Common.Contracts;
using Lib.Common.Settings;

namespace Lib.Droid
{
    [Service]
    public class AndroidBackgroundCallService : Android.App.Service
    {
        Context context;
        Notification notification;
        ITranslationService translator;
        IBinder mBinder;

        /// <summary>
        /// Read by ShowNotification for the content intent and its parent stack, so it has to be
        /// assigned before that call.
        /// </summary>
        public static Type CallScreenActivityType { get; set; }
        /// <summary>
        /// True from ShowNotification until HideNotification. It is static, so it can be read
        /// without a service instance.
        /// </summary>
        public static bool Calling { get; private set; }

        public AndroidBackgroundCallService()
        {
            // Created once per service instance and returned by every OnBind, so every client that
            // binds reaches this same service.
            mBinder = new AndroidBackgroundCallServiceBinder(this);
        }

        public class AndroidBackgroundCallServiceBinder : Android.OS.Binder
        {
            AndroidBackgroundCallService service;

            public AndroidBackgroundCallServiceBinder(AndroidBackgroundCallService service)
            {
                this.service = service;
            }

            public AndroidBackgroundCallService Service
            {
                get { return service; }
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            return mBinder;
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            if (intent == null)
            {
                Lib.Common.Logger.Writeline("Service was stopped and automatically restarted by the system. Stopping self now.");
                StopSelf();
            }

            // NotSticky asks the system not to recreate the service by itself after killing it.
            return StartCommandResult.NotSticky;
        }

        public override void OnCreate()
        {
            Logger.Writeline("SERVICE CREATED");

            base.OnCreate();
        }

        void RefreshContext()
        {
            context = IoC.Current.Resolve<Context>();
        }

        public void ShowNotification(string contentText, bool usesChronometer)
        {
            // The translator and context are resolved again on each call, so a change of the
            // current activity between calls is picked up.
            Calling = true;
            translator = IoC.Current.Resolve<ITranslationService>();
            RefreshContext();

            Intent resultIntent = new Intent(context, CallScreenActivityType);

            Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(CallScreenActivityType));
            stackBuilder.AddNextIntent(resultIntent);
            // Request code 1 with UpdateCurrent reuses the same pending intent on later calls and
            // refreshes its extras instead of adding another one.
            PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(1, (int)PendingIntentFlags.UpdateCurrent);

            Intent disconnectIntent = new Intent("be.dalrevel.talbetor.DISCONNECT_CALL");
            // The end-call button sends this action as a broadcast, with request code 0 and no
            // flags.
            PendingIntent disconnectPendingIntent = PendingIntent.GetBroadcast(context, 0, disconnectIntent, 0);


            // Auto-cancel is off, so tapping the notification opens the call screen but leaves the
            // notification in place. Max priority keeps it high in the list.
            NotificationCompat.Builder builder = new NotificationCompat.Builder(context)
                .SetAutoCancel(false)
                .SetContentIntent(resultPendingIntent)
                .SetContentTitle("Talbetor")
                .SetSmallIcon(GetNotificationIcon())
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.logo_notification))
                .SetContentText(contentText)
                .SetUsesChronometer(usesChronometer)
                .SetPriority((int)Android.App.NotificationPriority.Max)
                .SetWhen(0)
                .AddAction(Resource.Drawable.btn_endcall, translator.GetString("btn_endcall"), disconnectPendingIntent);

            notification = builder.Build();
            // Id 1 is the id AndroidCallService cancels when a call stops. Calling this again with
            // the same id replaces the shown notification, for example when the text changes from
            // connecting to connected.
            StartForeground(1, notification);
        }

        int GetNotificationIcon()
        {
            // Lollipop and later get the alpha logo as the small icon. Older versions use the full
            // notification logo, which also serves as the large icon.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                return Resource.Drawable.logo_alpha;
            else
                return Resource.Drawable.logo_notification;
        }

        public void HideNotification()
        {
            Calling = false;
            // Passing true also removes the notification when the service leaves the foreground.
            StopForeground(true);
        }

        public override void OnDestroy()
        {
            Logger.Writeline("SERVICE DESTROYED");

            base.OnDestroy();
        }

        public override void OnTaskRemoved(Intent rootIntent)
        {
            Logger.Writeline("SERVICE TaskRemoved");
        }

        public override bool OnUnbind(Intent intent)
        {
            Logger.Writeline("SERVICE unbind");
            return base.OnUnbind(intent);
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            Logger.Writeline("Trim memory!");
            base.OnTrimMemory(level);
        }
    }
}
