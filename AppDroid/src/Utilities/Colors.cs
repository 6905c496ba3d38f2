using Android.Graphics;

namespace App.Droid.Utilities
{
    public static class Colors
    {
        /// <summary>
        /// The color that the text should be when no contacts are active
        /// </summary>
        /// <returns>The disabled color</returns>
        public static Color DisabledColor()
        {
            return Color.Rgb(164, 164, 164);
        }
    }
}
