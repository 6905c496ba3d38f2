// Only for `-p:StubPart=Core` (CORE_ONLY): the few UI-half types (stubs/Android/Ui) that the core half names,
// in their barest form, so the core half builds alone. The full build uses the UI half's real ones.
#if CORE_ONLY
namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual void StartActivity(Intent intent) { }
    }
}

namespace Android.Content.Res
{
    public partial class Configuration : Java.Lang.Object { }
    public partial class Resources : Java.Lang.Object { }
    public partial class AssetFileDescriptor : Java.Lang.Object { public string Path { get; } }
}

namespace AndroidStub
{
    public static partial class ResourceTable
    {
        public static string BaseDir => System.AppContext.BaseDirectory;
        public static (string Kind, string Name) Name(int id) => (null, null);
    }
}
#endif
