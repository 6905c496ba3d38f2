/*
 * Shows a busy layout and registers itself with the container on creation.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Views.InputMethods;
using Lib.Common;
using Lib.Common.Provisioning;
using Lib.Droid;
using Android.Webkit;
using App.Droid.Activities.Shared;

namespace App.Droid.Activities.Provisioning
{
    [Activity(Theme = "@style/AppTheme.NoTitleBar")]
    public class BusyScreenActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Registration happens after the base setup, so the shared context and the
            // provisioning checks in BaseActivity have already run.
            IoC.Current.Register(this);

            SetContentView(Resource.Layout.BusyScreenView);
        }
    }
}
