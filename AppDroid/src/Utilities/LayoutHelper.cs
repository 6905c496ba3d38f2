/*
 * Converts a pixel size to sp by dividing by the display's scaled density; for example, 68 px at
 * density 2 gives 34 sp.
 */
using Android.Content;

namespace App.Droid.Utilities
{
    public class LayoutHelper
    {
        public static float PixelsToSp(Context context, float px)
        {
            float scaledDensity = context.Resources.DisplayMetrics.ScaledDensity;
            return px / scaledDensity;
        }
    }
}
