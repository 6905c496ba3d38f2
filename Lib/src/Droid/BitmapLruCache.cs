/*
 * Sizes cached bitmaps in kilobytes, so the size given to the constructor is a limit in KiB.
 */
using System;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Util;

namespace Lib.Droid
{
    public class BitmapLruCache : LruCache
    {
        public BitmapLruCache(int size) : base(size)
        {
        }

        protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
        {
            // Calls Bitmap.getByteCount through JNI, which assumes every cached value is a Bitmap.
            IntPtr bitmapClass = JNIEnv.FindClass("android/graphics/Bitmap");
            IntPtr getByteCountMethod = JNIEnv.GetMethodID(bitmapClass, "getByteCount", "()I");
            // FindClass hands out a global reference; the method id stays valid without it.
            JNIEnv.DeleteGlobalRef(bitmapClass);
            // Integer division rounds down: a 1920 by 1080 bitmap at 4 bytes per pixel is
            // 8,294,400 bytes, counted as 8100, and a bitmap under 1024 bytes counts as 0.
            return JNIEnv.CallIntMethod(value.Handle, getByteCountMethod) / 1024;
        }
    }
}
