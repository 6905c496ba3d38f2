/*
 * An EditText registered under a fixed Java name so that layout XML can use it. Its pre-IME key
 * hook only passes the key on to the base class, so it behaves as a plain EditText.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace App.Droid.Widgets
{
    [Register("be.dalrevel.talbetor.CustomEditText")]
    public class CustomEditText : EditText
    {
        // Required for using in layout xml
        public CustomEditText(Context c, IAttributeSet a) : base(c, a)
        {
        }

        /// <summary>
        /// Used by the runtime when it wraps an existing Java instance.
        /// </summary>
        public CustomEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override bool OnKeyPreIme([GeneratedEnumAttribute] Keycode keyCode, KeyEvent e)
        {
            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
