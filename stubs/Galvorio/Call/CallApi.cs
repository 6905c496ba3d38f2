// Stand-in for the VoIP SDK's com.galvorio.rcs.call.CallApi: places audio calls through the IMS network stand-in
// (GalvorioStub.Sdk) and keeps the call settings and the audio route.
using Android.Content;
using GalvorioStub;

namespace Com.Galvorio.Rcs.Call
{
    public static class CallApi
    {
        public static void Init(Context context)
        {
            Sdk.Context = context;
        }

        public static void SetConfig(int key, int scope, string value)
        {
            lock (Sdk.CallConfig)
            {
                Sdk.CallConfig[key] = value;
            }
        }

        /// <summary>Whether a GSM call puts the VoIP call on hold.</summary>
        public static void SetCSCallHoldVoip(bool hold)
        {
            Sdk.CSCallHoldVoip = hold;
        }

        /// <summary>Starts a call; its status changes arrive as STATUS_CHANGED broadcasts. ErrCode is not 0 when
        /// the SDK is not registered.</summary>
        public static CallSession InitiateAudioCall(string number)
        {
            var session = new CallSession(number);
            Sdk.LastCall = session;
            if (Sdk.LoggedInAccount == null)
            {
                session.ErrCode = 1;
                return session;
            }
            session.Dial();
            return session;
        }

        /// <summary>1 speaker, 3 earpiece.</summary>
        public static void SwitchSpeakerTo(int route)
        {
            Sdk.SpeakerRoute = route;
        }
    }
}
