/*
 * Tracks whether the app is in the foreground by pairing two Android callbacks. A UI-hidden memory
 * trim marks the app as in the background, and the next activity resume marks it as in the
 * foreground again. On each transition the handler lazily resolves the IAppDirector from the IoC
 * container and notifies it. Every resume also flags the contacts provider to refresh contacts,
 * favorites and recents.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Lib.Common;
using Lib.Droid;

namespace App.Droid
{
    public class ApplicationLifecycleHandler : Java.Lang.Object, Application.IActivityLifecycleCallbacks, Android.Content.IComponentCallbacks2
    {
        /// <summary>
        /// The flag is static, so every handler instance shares it. It starts false, so the first
        /// resume after launch does not report a foreground transition.
        /// </summary>
        static bool isInBackground;
		IAppDirector appDirector;

		void FillAppDirector ()
        {
            // Resolution is retried on each transition until the director is registered, and is
            // then cached. While it cannot be resolved, the notifications are skipped.
            if (appDirector == null)
            {
                if (IoC.Current.CanResolve<IAppDirector>())
                {
                    appDirector = IoC.Current.Resolve<IAppDirector>();
                }
            }
        }

        public void OnActivityCreated(Activity activity, Bundle bundle)
        {

        }

        public void OnActivityStarted(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            AndroidContactsProvider.RefreshContacts = true;
            AndroidContactsProvider.RefreshFavorites = true;
            AndroidContactsProvider.RefreshRecents = true;

            if (isInBackground)
            {
                Logger.Writeline("app went to foreground");
                isInBackground = false;
                FillAppDirector();
                if (appDirector != null)
                {
                    appDirector.EnteredForeground();
                }
            }
        }

        public void OnActivityPaused(Activity activity)
        {
           
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle bundle)
        {
           
        }

        public void OnActivityDestroyed(Activity activity)
        {
           
        }

        public void OnConfigurationChanged(Android.Content.Res.Configuration configuration)
        {

        }

        public void OnLowMemory()
		{
			
		}

        public void OnTrimMemory([Android.Runtime.GeneratedEnum] Android.Content.TrimMemory level)
        {
            // Android sends UiHidden when all of the app's UI has gone out of view. Every other
            // trim level is ignored here.
            if (level == Android.Content.TrimMemory.UiHidden)
            {
                Logger.Writeline("app went to background");
                isInBackground = true;
                FillAppDirector();
                if (appDirector != null)
                {
                    appDirector.EnteredBackground();
                }
            }
        }
    }
}
