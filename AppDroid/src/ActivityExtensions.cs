/*
 * Extension helpers that style the support action bar with a logo and a colored background, switch
 * a button between a disabled look and an enabled look, build a bounded error drawable for text
 * widgets, and open a URL string with a view intent.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Support.V7.App;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.OS;
using App.Droid.Activities.Shared;
using App.Droid.Utilities;

namespace App.Droid
{
    public static class ActivityExtensions
    {
        public static void SetupActionBarLogo(this BaseActivity activity)
        {
            activity.SupportActionBar.SetLogo(Resource.Drawable.logo);
            activity.SupportActionBar.SetDisplayUseLogoEnabled(true);
			activity.SupportActionBar.SetDisplayShowHomeEnabled(true);
            // A color resource id is passed to GetDrawable, so the action bar background is that
            // color wrapped as a drawable.
            activity.SupportActionBar.SetBackgroundDrawable(activity.Resources.GetDrawable(Resource.Color.TalbetorPrimaryRed));
        }

        public static void DisableButton(this Button button)
        {
            button.Enabled = false;
            button.SetBackgroundColor(Colors.DisabledColor());
        }

        public static void EnableButton(this Button button, Context context)
        {
            button.Enabled = true;
            // Enabling restores the rounded button drawable, which replaces the flat disabled
            // color set by DisableButton.
            button.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.button_round));
        }

        public static Drawable CreateErrorIcon(this Context context)
        {
            //Boundaries required for text widgets
            Drawable errorIcon = context.Resources.GetDrawable(Resource.Drawable.error);
            errorIcon.SetBounds(0, 0, errorIcon.IntrinsicWidth, errorIcon.IntrinsicHeight);
            return errorIcon;
        }

        public static void OpenWebPage(this string url, Context context)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);

            var intent = new Intent(Intent.ActionView, uri);
            // StartActivity throws ActivityNotFoundException when no installed app handles the
            // URI, and nothing here catches it.
            context.StartActivity(intent);
        }
    }
}
