// Stand-in for Android's resource system (Android.Content.Res: Resources, AssetManager, Configuration, ColorStateList,
// AssetFileDescriptor; Android.Support.V4.Content.Res.ResourcesCompat; Android.Util.DisplayMetrics). Ids map to names
// through the app's generated Resource class; values come from res/ and assets/ next to the built app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidStub
{
    /// <summary>The app's resource ids and values: id &lt;-&gt; (kind, name) from the Resource class, values from res/.</summary>
    public static partial class ResourceTable
    {
        static readonly object gate = new object();
        static Dictionary<int, (string Kind, string Name)> byId;
        static Dictionary<string, int> byName;
        static Dictionary<string, string> values;
        static Dictionary<string, (string Parent, Dictionary<string, string> Items)> styles;

        /// <summary>Folder holding res/ and assets/ (the built app's folder).</summary>
        public static string BaseDir { get; set; } = AppContext.BaseDirectory;

        /// <summary>The app assembly whose Resource class names the ids (found among loaded assemblies when not set).</summary>
        public static Assembly App { get; set; }

        static readonly Dictionary<string, string> kinds = new Dictionary<string, string>
        {
            { "Animation", "anim" }, { "Attribute", "attr" }
        };

        static void Load()
        {
            lock (gate)
            {
                if (byId != null)
                {
                    return;
                }
                var ids = new Dictionary<int, (string, string)>();
                var names = new Dictionary<string, int>();
                var resourceTypes = new List<Type>();
                var app = App ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => FindResource(a)?.GetMethod("UpdateIdValues") != null);
                if (app != null && FindResource(app) != null)
                {
                    resourceTypes.Add(FindResource(app));
                    FindResource(app).GetMethod("UpdateIdValues")?.Invoke(null, null);
                }
                resourceTypes.AddRange(AppDomain.CurrentDomain.GetAssemblies().Select(FindResource).Where(t => t != null && !resourceTypes.Contains(t)));
                foreach (var nested in resourceTypes.SelectMany(t => t.GetNestedTypes()))
                {
                    string kind = kinds.TryGetValue(nested.Name, out var k) ? k : nested.Name.ToLowerInvariant();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int id = (int)field.GetValue(null);
                        if (id != 0 && !ids.ContainsKey(id))
                        {
                            ids[id] = (kind, field.Name);
                        }
                        if (!names.ContainsKey(kind + "/" + field.Name))
                        {
                            names[kind + "/" + field.Name] = id;
                        }
                    }
                }
                byName = names;
                byId = ids;
            }
        }

        static Type FindResource(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            }
            catch (ReflectionTypeLoadException)
            {
                return null;
            }
        }

        public static (string Kind, string Name) Name(int id)
        {
            Load();
            return byId.TryGetValue(id, out var name) ? name : (null, null);
        }

        public static int Id(string kind, string name)
        {
            Load();
            return byName.TryGetValue(kind + "/" + name.Replace('.', '_'), out var id) ? id : 0;
        }

        /// <summary>The id name of a view id, or the number when the id has no name.</summary>
        public static string IdName(int id)
        {
            return id == 0 || id == -1 ? null : Name(id).Name ?? id.ToString();
        }

        /// <summary>Resolves "@kind/name", "@+id/name" or "@android:kind/name" to an id (0 for literals).</summary>
        public static int Reference(string value)
        {
            if (string.IsNullOrEmpty(value) || value[0] != '@')
            {
                return 0;
            }
            var parts = value.TrimStart('@', '+').Split('/');
            return parts.Length == 2 ? Id(parts[0].Substring(parts[0].IndexOf(':') + 1), parts[1]) : 0;
        }

        public static string File(string folder, string name)
        {
            var dir = System.IO.Path.Combine(BaseDir, "res", folder);
            var path = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
            if (path == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException(folder + "/" + name);
            }
            return path;
        }

        public static XElement Xml(int id)
        {
            var name = Name(id);
            if (name.Name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return XDocument.Load(File(name.Kind, name.Name)).Root;
        }

        /// <summary>Values (strings, colours, dimensions...) by "kind/name", the device language's values-xx folder over values/.</summary>
        public static string Value(string kind, string name)
        {
            lock (gate)
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    styles = new Dictionary<string, (string, Dictionary<string, string>)>();
                    var language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                    // Only values/ and values-<language> are read here; Android also picks value
                    // folders by region, density, orientation and its other qualifiers, and layers
                    // every matching folder by precedence.
                    foreach (var folder in new[] { "values", "values-" + language })
                    {
                        var dir = System.IO.Path.Combine(BaseDir, "res", folder);
                        foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").OrderBy(f => f) : Enumerable.Empty<string>())
                        {
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                string n = (string)e.Attribute("name");
                                string k = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                                if (n == null)
                                {
                                    continue;
                                }
                                if (k == "style")
                                {
                                    styles[n] = ((string)e.Attribute("parent"), e.Elements("item").ToDictionary(i => (string)i.Attribute("name"), i => i.Value));
                                }
                                else
                                {
                                    values[k + "/" + n] = Unescape(e.Value);
                                }
                            }
                        }
                    }
                }
                return values.TryGetValue(kind + "/" + name, out var value) ? value : null;
            }
        }

        static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
        }

        /// <summary>Whether the theme (a style name, following its parents) shows an action bar.</summary>
        public static bool HasActionBar(string theme)
        {
            Value("string", "");
            for (int depth = 0; theme != null && depth < 10; depth++)
            {
                theme = theme.Replace("@style/", "").Replace("@android:style/", "");
                if (theme.Contains("NoTitleBar") || theme.Contains("NoActionBar"))
                {
                    return false;
                }
                if (!styles.TryGetValue(theme, out var style))
                {
                    return theme.Contains("ActionBar") || theme.StartsWith("Theme.AppCompat");
                }
                if (style.Items.Any(i => (i.Key.EndsWith("windowNoTitle") && i.Value == "true") || (i.Key.EndsWith("windowActionBar") && i.Value == "false")))
                {
                    return false;
                }
                theme = style.Parent ?? (theme.Contains('.') ? theme.Substring(0, theme.LastIndexOf('.')) : null);
            }
            return false;
        }

        /// <summary>Text of a value that may be a reference ("@string/x") or a literal.</summary>
        public static string Text(string value)
        {
            if (value == null || !value.StartsWith("@"))
            {
                return value;
            }
            var parts = value.TrimStart('@').Split('/');
            return parts.Length == 2 ? Value(parts[0].Substring(parts[0].IndexOf(':') + 1), parts[1]) ?? value : value;
        }
    }
}

namespace Android.Content.Res
{
    public enum Access { Buffer = 3, Random = 1, Streaming = 2, Unknown = 0 }

    public partial class Resources : Java.Lang.Object
    {
        public partial class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        internal static readonly Resources Instance = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        string Value(int id, string kind)
        {
            var name = AndroidStub.ResourceTable.Name(id);
            var value = name.Kind == kind ? AndroidStub.ResourceTable.Value(kind, name.Name) : null;
            if (value == null)
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        public string GetString(int id)
        {
            return Value(id, "string");
        }

        public Color GetColor(int id)
        {
            return new Color(ParseColor(AndroidStub.ResourceTable.Text(Value(id, "color"))));
        }

        internal static int ParseColor(string value)
        {
            var hex = value.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            uint argb = Convert.ToUInt32(hex, 16);
            return (int)(hex.Length == 6 ? argb | 0xFF000000 : argb);
        }

        public ColorStateList GetColorStateList(int id)
        {
            // Android can load a color selector XML from res/color with a colour for each state;
            // this stub always wraps the single colour value, so DefaultColor is the only colour
            // the list holds.
            return new ColorStateList(GetColor(id));
        }

        /// <summary>A blank drawable (the art is not drawn); a shape gives a GradientDrawable, a colour resource a ColorDrawable.</summary>
        public Drawable GetDrawable(int id)
        {
            var name = AndroidStub.ResourceTable.Name(id);
            if (name.Kind == "color")
            {
                return new ColorDrawable(GetColor(id));
            }
            if (name.Kind != "drawable")
            {
                throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
            }
            var file = AndroidStub.ResourceTable.File("drawable", name.Name);
            var drawable = file.EndsWith(".xml") && System.Xml.Linq.XDocument.Load(file).Root.Name.LocalName == "shape" ? new GradientDrawable() : new Drawable();
            drawable.ResourceName = name.Name;
            return drawable;
        }

        /// <summary>
        /// defPackage is ignored here and name is looked up only as a bare entry under defType;
        /// Android also accepts the full "package:type/entry" form in name and matches within the
        /// given package.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return AndroidStub.ResourceTable.Id(defType, name);
        }

        public partial class Theme : Java.Lang.Object
        {
        }
    }

    public enum ScreenLayout { SizeMask = 15, SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4 }

    public partial class Configuration : Java.Lang.Object
    {
        /// <summary>The device is a normal-size phone.</summary>
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }
    }

    /// <summary>Opens files from the assets/ folder next to the built app.</summary>
    public partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        static string PathOf(string fileName)
        {
            var path = System.IO.Path.Combine(AndroidStub.ResourceTable.BaseDir, "assets", fileName);
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return path;
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(PathOf(fileName));
        }

        public Stream Open(string fileName, Access accessMode)
        {
            // The access mode is ignored in this stub and the file is always opened for reading
            // whole; on Android it is only a hint for how the asset stream is read.
            return Open(fileName);
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            return new AssetFileDescriptor(PathOf(fileName));
        }
    }

    public partial class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string path)
        {
            Path = path;
        }

        /// <summary>The asset's file on disk (what the media stand-ins play).</summary>
        public string Path { get; }

        /// <summary>
        /// On Android an uncompressed asset's descriptor points into the packed APK, so StartOffset
        /// is usually not 0 and Length is the asset's share of that file; here the asset is a loose
        /// file, so the offset is always 0 and the length is the whole file's.
        /// </summary>
        public long StartOffset => 0;

        public long Length => new FileInfo(Path).Length;

        /// <summary>
        /// Android's Close releases the underlying file descriptor; this stub holds no open handle,
        /// so the body is empty.
        /// </summary>
        public void Close()
        {
        }

    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme)
        {
            // The theme argument is ignored in this stub; ResourcesCompat on Android passes it on
            // so that theme-dependent colours resolve, whereas here the plain colour value is
            // always returned.
            return res.GetColor(id).ToArgb();
        }

    }
}

namespace Android.Util
{
    /// <summary>A phone of 1080x1920 pixels at density 2.625 (420 dpi).</summary>
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}
