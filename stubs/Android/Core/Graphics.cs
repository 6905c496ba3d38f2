// Stand-in for Android.Graphics: Color, Bitmap and BitmapFactory. A bitmap keeps the size of the image it
// was decoded from (PNG, JPEG, GIF headers are read); the pixels are not drawn anywhere.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public partial struct Color
    {
        public Color(int argb) { Argb = argb; }

        public Color(int r, int g, int b) : this(unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b) { }

        public int Argb { get; }
        public byte A => (byte)(Argb >> 24);
        public byte R => (byte)(Argb >> 16);
        public byte G => (byte)(Argb >> 8);
        public byte B => (byte)Argb;

        public int ToArgb() => Argb;

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static explicit operator int(Color color) => color.Argb;

        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 128, 0);
        public static Color Orange => new Color(255, 165, 0);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Transparent => new Color(0);

        public override string ToString() => "#" + ((uint)Argb).ToString("X8");
    }

    public sealed partial class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        // ARGB_8888: four bytes a pixel.
        public int ByteCount => Width * Height * 4;

        public bool IsRecycled { get; private set; }

        public void Recycle() => IsRecycled = true;
    }

    public static partial class BitmapFactory
    {
        public partial class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        // Reads the image's size; with InJustDecodeBounds only the size is reported. Null when it is no image.
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            var header = new byte[64 * 1024];
            int read = 0, n;
            while (read < header.Length && (n = stream.Read(header, read, header.Length - read)) > 0)
                read += n;
            // Only PNG, GIF and JPEG are recognised, and only within the first 64 KB read.
            // Anything else gives null and leaves opts untouched, whereas Android decodes other
            // formats too and sets OutWidth to -1 on failure.
            if (!ImageSize(header, read, out var width, out var height))
                return null;
            // The stub divides by the exact sample size, whereas Android rounds InSampleSize down
            // to a power of two, so 3 acts as 2 there but as 3 here.
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null)
            {
                opts.OutWidth = width / sample;
                opts.OutHeight = height / sample;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            return new Bitmap(Math.Max(1, width / sample), Math.Max(1, height / sample));
        }

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        // A drawable of the app: its file under res/drawable (a blank placeholder gives a 1x1 bitmap).
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var name = AndroidStub.ResourceTable.Name(id).Name;
            var dir = Path.Combine(AndroidStub.ResourceTable.BaseDir, "res", "drawable");
            var files = name != null && Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
            if (files.Length == 0)
                return null;
            // A file whose header is not recognised still yields a 1x1 bitmap here, whereas
            // Android returns null when the resource cannot be decoded.
            using (var stream = File.OpenRead(files[0]))
                return DecodeStream(stream) ?? new Bitmap(1, 1);
        }

        static bool ImageSize(byte[] b, int length, out int width, out int height)
        {
            width = height = 0;
            if (length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (length >= 10 && b[0] == (byte)'G' && b[1] == (byte)'I' && b[2] == (byte)'F')
            {
                width = b[6] | (b[7] << 8);
                height = b[8] | (b[9] << 8);
                return true;
            }
            if (length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                // JPEG: walk the segments to the first start-of-frame.
                int i = 2;
                while (i + 9 < length && b[i] == 0xFF)
                {
                    int marker = b[i + 1];
                    int size = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + size;
                }
            }
            return false;
        }
    }

    public partial class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
    }
}
