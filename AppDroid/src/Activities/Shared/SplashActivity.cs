using Android.App;
using Android.OS;
using Lib.Common;

namespace App.Droid.Activities.Shared
{
    /// <summary>
    /// Launcher screen: once BaseActivity has set the app up, the director picks the first real
    /// screen (update, sign-in or the main app), and the navigator finishes this one.
    /// </summary>
    [Activity(Label = "Talbetor", MainLauncher = true, Theme = "@style/AppTheme.NoTitleBar")]
    public class SplashActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            IoC.Current.Resolve<IAppDirector>().ShowMainScreen();
        }
    }
}
