// Stand-in for Android.Views.LayoutInflater: builds views from res/layout/*.xml by element name (the view class, the last
// dotted segment for support and app views) and android:id, text, hint, visibility, enabled, checked, src, background, inputType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public Context Context => context;

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // A merge root's children are added to root whatever attachToRoot is, and a null root
            // ends in a NullReferenceException; Android throws an InflateException unless root is
            // non-null and attachToRoot is true.
            var xml = AndroidStub.ResourceTable.Xml(resource);
            if (xml.Name.LocalName == "merge")
            {
                foreach (var child in xml.Elements())
                {
                    root.AddView(Create(child, root));
                }
                return root;
            }
            var view = Create(xml, root);
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Create(XElement element, ViewGroup parent)
        {
            if (element.Name.LocalName == "include")
            {
                var included = Inflate(AndroidStub.ResourceTable.Reference((string)element.Attribute("layout")), null, false);
                var includeId = AndroidStub.ResourceTable.Reference((string)element.Attribute(android + "id"));
                if (includeId != 0)
                {
                    // Only android:id is carried over from the include tag; Android also applies
                    // the include's android:visibility and its layout attributes to the included
                    // view.
                    included.Id = includeId;
                }
                return included;
            }
            var attrs = new Attributes(element);
            var type = Resolve(element.Name.LocalName, element.HasElements);
            var ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            var view = ctor != null ? (View)ctor.Invoke(new object[] { context, attrs }) : (View)Activator.CreateInstance(type, context);
            view.Context = view.Context ?? context;
            Apply(view, attrs);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Create(child, group));
                }
            }
            return view;
        }

        static Type Resolve(string name, bool container)
        {
            lock (types)
            {
                if (!types.TryGetValue(name, out var type))
                {
                    var views = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                    string simple = name.Substring(name.LastIndexOf('.') + 1);
                    type = views.FirstOrDefault(t => t.FullName == name)
                        ?? views.FirstOrDefault(t => t.GetCustomAttributes<Android.Runtime.RegisterAttribute>().Any(r => r.Name.Replace('/', '.') == name))
                        ?? views.FirstOrDefault(t => t.Name == simple && t.Assembly == typeof(View).Assembly)
                        ?? views.FirstOrDefault(t => t.Name == simple);
                    types[name] = type;
                }
                // An element that names no known view class becomes a FrameLayout (when it has
                // children) or a plain View; Android throws an InflateException instead.
                return type ?? (container ? typeof(FrameLayout) : typeof(View));
            }
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        void Apply(View view, Attributes attrs)
        {
            var id = attrs.GetAttributeValue(android.NamespaceName, "id");
            if (id != null)
            {
                view.Id = AndroidStub.ResourceTable.Reference(id);
            }
            switch (attrs.GetAttributeValue(android.NamespaceName, "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            if (attrs.GetAttributeValue(android.NamespaceName, "enabled") == "false")
            {
                view.Enabled = false;
            }
            var background = attrs.GetAttributeValue(android.NamespaceName, "background");
            if (background != null)
            {
                view.Background = background.StartsWith("#") ? new ColorDrawable(new Color(Android.Content.Res.Resources.ParseColor(background)))
                    : AndroidStub.ResourceTable.Reference(background) != 0 ? context.Resources.GetDrawable(AndroidStub.ResourceTable.Reference(background)) : null;
            }
            if (view is TextView text)
            {
                var value = attrs.GetAttributeValue(android.NamespaceName, "text");
                if (value != null)
                {
                    text.Text = AndroidStub.ResourceTable.Text(value);
                }
                text.Hint = AndroidStub.ResourceTable.Text(attrs.GetAttributeValue(android.NamespaceName, "hint"));
                var input = attrs.GetAttributeValue(android.NamespaceName, "inputType") ?? "";
                if (input.Contains("assword"))
                {
                    text.InputType = (input.Contains("number") ? InputTypes.ClassNumber | InputTypes.NumberVariationPassword : InputTypes.ClassText | InputTypes.TextVariationPassword);
                }
                else if (input.StartsWith("number"))
                {
                    text.InputType = InputTypes.ClassNumber;
                }
                else if (input.StartsWith("phone"))
                {
                    text.InputType = InputTypes.ClassPhone;
                }
            }
            if (view is CompoundButton compound)
            {
                compound.Checked = attrs.GetAttributeValue(android.NamespaceName, "checked") == "true";
            }
            var src = AndroidStub.ResourceTable.Reference(attrs.GetAttributeValue(android.NamespaceName, "src"));
            if (view is ImageView image && src != 0)
            {
                image.SetImageResource(src);
            }
        }

        /// <summary>A layout element's attributes, read by name.</summary>
        sealed class Attributes : Java.Lang.Object, IAttributeSet
        {
            readonly XElement element;

            public Attributes(XElement element)
            {
                this.element = element;
            }

            public string GetAttributeValue(string namespaceUri, string name)
            {
                return (string)element.Attribute(XName.Get(name, namespaceUri ?? ""));
            }
        }
    }
}
