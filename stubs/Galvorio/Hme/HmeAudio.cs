// Stand-in for the VoIP SDK's com.galvorio.rcs.hme.HmeAudio: sets up the audio engine on the app's context.
using Android.Content;
using GalvorioStub;

namespace Com.Galvorio.Rcs.Hme
{
    public static class HmeAudio
    {
        public static void Setup(Context context)
        {
            Sdk.Context = context;
        }
    }
}
