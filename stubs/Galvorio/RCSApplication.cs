// Stand-in for the VoIP SDK's com.galvorio.rcs.RCSApplication: the Application class the app derives from.
using System;
using Android.Runtime;

namespace Com.Galvorio.Rcs
{
    public class RCSApplication : Android.App.Application
    {
        public RCSApplication()
        {
        }

        protected RCSApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
