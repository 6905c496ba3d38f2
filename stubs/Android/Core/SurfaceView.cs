// Stand-in for Android.Views.SurfaceView (named by Com's ConfWindowParams, used by no caller).
// TODO(ui): move into Ui/Views if the UI half wants it there (then delete this file).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
#if CORE_ONLY
    public partial class View : Java.Lang.Object
    {
        public View(Context context) { }
        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
#endif

    public partial class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { }

        protected SurfaceView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
