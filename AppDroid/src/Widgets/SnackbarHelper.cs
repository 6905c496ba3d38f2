/*
 * Shows an indefinite snackbar with an "OK" action and message text allowed up to five lines. It
 * keeps the last one shown so that HideSnackbar can dismiss it.
 */
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Lib.Droid.Permissions;
using System;

namespace App.Droid.Widgets
{
    [Preserve(AllMembers = true)]
    internal class SnackbarHelper : ISnackbarHelper
    {
        Snackbar snackbar;

        public void ShowSnackbar(View view, string message, Action<View> action)
        {
            // Each call replaces the stored snackbar, so only the latest one can be hidden through
            // this helper.
            snackbar = Snackbar.Make(view, message, Snackbar.LengthIndefinite).SetAction("OK", action);
            snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text).SetMaxLines(5);
            snackbar.Show();
        }

        public void HideSnackbar()
        {
            if (snackbar != null)
            {
                snackbar.Dismiss();
            }
        }
    }
}
