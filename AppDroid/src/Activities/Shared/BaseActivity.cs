/*
 * Base for the app's screens. It keeps the container's Context registration pointing at the
 * activity being created or resumed. It also initialises the application when needed and sends
 * provisioning screens without a session back to the login screen. Orientation is locked to
 * portrait except on large and extra-large screens. Every base context is wrapped for Calligraphy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Lib.Common;
using Android.Webkit;
using Android.Support.V7.App;
using Calligraphy;
using Lib.Common.Provisioning;
using static Android.Support.V7.App.AlertDialog;
using App.Droid.Activities.Provisioning;

namespace App.Droid.Activities.Shared
{
    public class BaseActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            // actually android's new lifecycle makes this sequence possible:
            // 1) activity1 - OnCreate
            // 2) activity2 - OnCreate
            // 3) activity1 - OnResume
            // -> this means that the context can be wrong...
            // move this register to resume seems to solve the problem

            IoC.Current.Unregister<Context>();
            IoC.Current.Register<Context>(this);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Registration comes before anything else, so that initialisation and the services
            // resolved below see this activity as the current Context.
            IoC.Current.Unregister<Context>();
            IoC.Current.Register<Context>(this);

            // MainApplication.Initialize is called only when AppDirector reports that it is not
            // yet initialised.
            if (!AppDirector.Initialized)
            {
                App.Droid.MainApplication.Initialize();
            }

            IProvisioningService provisioningService = IoC.Current.Resolve<IProvisioningService>();
            ITalbetorService talbetorService = IoC.Current.Resolve<ITalbetorService>();
            // The redirect applies only when provisioning is needed and the session id is null or
            // empty. The splash, mobile-number login and OAuth webview screens are exempt, because
            // they are where a session is obtained.
            if (provisioningService.NeedsProvisioning && String.IsNullOrEmpty(talbetorService.SessionId) && !(this is SplashActivity) && !(this is ProvisioningMobileNumberLoginActivity) && !(this is OAuthWebviewActivity))
            {
                Logger.Writeline("Detected launching of provisioning activity without context, returning to loginactivity");
                StartActivity(typeof(ProvisioningMobileNumberLoginActivity));
                this.Finish();
            }

            // After a redirect, Finish has been requested, but the rest of this method still runs,
            // including base.OnCreate and the orientation setting.
            base.OnCreate(savedInstanceState);
            if (IsScreenLarge())
            {
                RequestedOrientation = ScreenOrientation.Unspecified;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        private bool IsScreenLarge()
        {
            // Masking with SizeMask keeps only the screen-size bits of the layout value, so the
            // comparison ignores the other flags packed into it.
            var screenLayout = Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
            return screenLayout == ScreenLayout.SizeLarge || screenLayout == ScreenLayout.SizeXlarge;
        }

        protected override void AttachBaseContext(Context context)
        {
            // Every subclass gets the Calligraphy wrapper around its context.
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(context));
        }
    }
}
