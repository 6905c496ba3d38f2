// Stand-in for the VoIP SDK's com.galvorio.rcs.common.PeerInfo, named by Com's ConfParticipant (which nobody calls).
using System;
using Android.Runtime;

namespace Com.Galvorio.Rcs.Common
{
    [Register("com/galvorio/rcs/common/PeerInfo", DoNotGenerateAcw = true)]
    public class PeerInfo : global::Java.Lang.Object
    {
        protected PeerInfo(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
