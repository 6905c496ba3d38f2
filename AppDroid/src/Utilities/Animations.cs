using Android.Views.Animations;

namespace App.Droid.Utilities
{
    public static class Animations
    {
        /// <summary>
        /// Gets an alphaAnimation that fades in
        /// </summary>
        public static AlphaAnimation FadeIn(long duration)
        {
            // Alpha goes from fully transparent (0) to opaque (1).
            var fadeIn = new AlphaAnimation(0, 1);
            fadeIn.Duration = duration;

            return fadeIn;
        }
    }
}
