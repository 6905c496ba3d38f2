// Stand-in members that the core half adds to UI-half types (Mono.Android: AssetFileDescriptor.FileDescriptor).
namespace Android.Content.Res
{
    public partial class AssetFileDescriptor
    {
        public Java.IO.FileDescriptor FileDescriptor => new Java.IO.FileDescriptor(Path);
    }
}
