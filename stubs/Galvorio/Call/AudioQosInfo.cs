// Stand-in for the VoIP SDK's com.galvorio.rcs.call.AudioQosInfo: the audio quality of a call at one report.
using System;
using Android.Runtime;

namespace Com.Galvorio.Rcs.Call
{
    public class AudioQosInfo : global::Java.Lang.Object
    {
        protected AudioQosInfo(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AudioQosInfo()
        {
        }

        /// <summary>Round-trip delay in ms.</summary>
        public virtual int Delay { get; set; }
        /// <summary>Jitter in ms.</summary>
        public virtual int Jitter { get; set; }
        /// <summary>Packets lost, in percent.</summary>
        public virtual int LostRatio { get; set; }
    }
}
