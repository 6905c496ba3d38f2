/*
 * Application subclass over the SDK's RCSApplication with only two constructors; the (IntPtr,
 * JniHandleOwnership) one lets the runtime wrap an existing Java instance.
 */
using System;
using Android.Runtime;
using Com.Galvorio.Rcs;

namespace Lib.Droid
{
    public class GalvorioRCSApplication : RCSApplication
    {
        public GalvorioRCSApplication()
        {
        }

        protected GalvorioRCSApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
