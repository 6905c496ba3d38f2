/*
 * On each broadcast, reads the audio quality figures of the current call session and posts them to
 * the registered callbacks as delay, jitter and packet loss.
 */
using Android.Content;
using Com.Galvorio.Rcs.Call;
using Lib.Common;

namespace Lib.Droid
{
    public class CallQualityReceiver : AndroidCallbackReceiver<CallQualityResponse>
    {
        public CallSession CallSession { get; set; }

        public override void OnReceive(Context context, Intent intent)
        {
            // Without a session, or when the session reports no audio QoS, no result is posted.
            if (CallSession != null)
            {
                AudioQosInfo audioQoS = CallSession.AudioQos;
                if (audioQoS != null)
                {
                    CallQualityResponse result = new CallQualityResponse();
                    result.Delay = audioQoS.Delay;
                    result.Jitter = audioQoS.Jitter;
                    // The lost ratio becomes the packet loss value.
                    result.Packetloss = audioQoS.LostRatio;
                    PostCallbacks(result);
                }
            }
        }
    }
}
