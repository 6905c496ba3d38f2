// Stand-in for Android.Graphics.Drawables (Drawable, ColorDrawable, BitmapDrawable, GradientDrawable) and the text
// measuring part of Android.Graphics (Paint, PaintFlags): nothing is drawn; a drawable keeps what it stands for.
using System;

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        /// <summary>The drawable resource this one was made from (what the device shows of an image).</summary>
        internal string ResourceName { get; set; }

        public Rect Bounds { get; private set; } = new Rect();

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new Rect { Left = left, Top = top, Right = right, Bottom = bottom };
        }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    /// <summary>A shape drawable (a drawable XML with a &lt;shape&gt; root); its fill colour can be set.</summary>
    public partial class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb)
        {
            Color = argb;
        }
    }
}

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

    public partial class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 12;

        public PaintFlags Flags { get; set; }

        /// <summary>How many characters fit in the width, each taking about half the text size.</summary>
        public int BreakText(string text, bool measureForwards, float maxWidth, float[] measuredWidth)
        {
            float each = TextSize * 0.5f;
            int count = each <= 0 ? text.Length : Math.Min(text.Length, (int)(maxWidth / each));
            if (measuredWidth != null && measuredWidth.Length > 0)
            {
                measuredWidth[0] = count * each;
            }
            return count;
        }
    }
}
