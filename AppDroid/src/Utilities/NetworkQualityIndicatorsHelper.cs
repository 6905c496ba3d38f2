/*
 * Turns a network quality value into the quality label text, the colour and visibility of a small
 * dot, and the call button image. The one public static method picks a string resource and colour
 * per value, then passes the optional call button to a private helper that swaps its image. It
 * sets view properties directly, so callers run it on the UI thread, as the keypad tab does
 * through RunOnUiThread.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Lib.Common;
using System;
using System.Text;

namespace App.Droid.Utilities
{
    public class NetworkQualityIndicatorsHelper
    {
        /// <summary>
        /// callButton defaults to null, so screens that show only the label and dot can leave it
        /// out.
        /// </summary>
        public static void UpdateNetworkQualityIndicator(Context context, NetworkQuality qualityStatus, TextView qualityLabel, View qualityIcon, ImageView callButton = null)
        {
            // The indicator background must be a GradientDrawable, otherwise the cast throws.
            var qualityIconBackground = (GradientDrawable)qualityIcon.Background;
            
            // Values not listed leave the label, colour and visibility unchanged.
            switch (qualityStatus)
            {
                case NetworkQuality.BAD:
                    qualityLabel.Text = context.Resources.GetString(Resource.String.CallQuality_Bad);
                    // Each quality case sets the dot back to Visible, because the no-connection
                    // cases below leave it Invisible and a later update must show it again.
                    qualityIcon.Visibility = ViewStates.Visible;
                    qualityIconBackground.SetColor((int)Color.Red);
                    ChangeCallButtonStatus(callButton, true);
                    break;

                case NetworkQuality.MEDIOCRE:
                    qualityLabel.Text = context.Resources.GetString(Resource.String.CallQuality_Average);                    
                    // Colours go through an int cast because SetColor on a GradientDrawable takes
                    // a packed ARGB int, not a Color.
                    qualityIconBackground.SetColor((int)Color.Orange);
                    qualityIcon.Visibility = ViewStates.Visible;
                    ChangeCallButtonStatus(callButton, true);
                    break;

                case NetworkQuality.GOOD:
                    qualityLabel.Text = context.Resources.GetString(Resource.String.CallQuality_Good);                    
                    qualityIconBackground.SetColor((int)Color.Green);
                    qualityIcon.Visibility = ViewStates.Visible;
                    ChangeCallButtonStatus(callButton, true);
                    break;

                // UNKNOWN and UDP_BLOCKED both use a white dot, so the label text is the only
                // thing that tells them apart.
                case NetworkQuality.UNKNOWN:
                    qualityLabel.Text = context.Resources.GetString(Resource.String.CallQuality_NoConfidence);
                    qualityIconBackground.SetColor((int)Color.White);
                    qualityIcon.Visibility = ViewStates.Visible;
                    ChangeCallButtonStatus(callButton, true);
                    break;

                case NetworkQuality.UDP_BLOCKED:
                    qualityLabel.Text = context.Resources.GetString(Resource.String.CallQuality_NotSuitable);
                    qualityIconBackground.SetColor((int)Color.White);
                    qualityIcon.Visibility = ViewStates.Visible;
                    ChangeCallButtonStatus(callButton, true);
                    break;

                case NetworkQuality.NO_CONNECTION:
                // No network information hides the dot but keeps its space (Invisible, not Gone).
                case NetworkQuality.NOT_CONNECTED:
                    // The label is cleared instead of set from a resource, so nothing is shown
                    // beside the hidden dot.
                    qualityLabel.Text = "";
                    qualityIcon.Visibility = ViewStates.Invisible;
                    // Every branch passes true, so the disabled call image is never shown from
                    // here.
                    ChangeCallButtonStatus(callButton, true);
                    break;
            }
        }

        /// <summary>
        /// enabled only chooses between the normal and disabled call images; it does not change
        /// whether the button can be clicked.
        /// </summary>
        private static void ChangeCallButtonStatus(ImageView callButton, bool enabled)
        {
            // The button is optional, so the indicator can be updated on screens without one.
            if (callButton != null)
            {
                if (enabled)
                {
                    callButton.SetImageResource(Resource.Drawable.call_btn);
                }
                else
                {
                    callButton.SetImageResource(Resource.Drawable.call_btn_disabled);
                }
            }
        }
    }
}
