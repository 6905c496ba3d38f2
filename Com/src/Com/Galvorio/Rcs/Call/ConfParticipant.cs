/*
 * Lets managed code create a Java conference-participant object from a string and an int, and read
 * its PeerInfo and Status, through JNI. Property getters look up Java methods in the shared static
 * _members table and call them on this instance's handle. The n_ callbacks run the other way. When
 * Java calls getPeerInfo or getStatus on an object backed by a managed subclass, the delegate from
 * the matching Get...Handler finds the managed peer and calls the managed property, so overrides
 * take effect.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Rcs.Call
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfParticipant']"
    [global::Android.Runtime.Register ("com/galvorio/rcs/call/ConfParticipant", DoNotGenerateAcw=true)]
    public class ConfParticipant : global::Java.Lang.Object, global::Java.IO.ISerializable {
        internal static IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        protected ConfParticipant (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) 
		{
        }

        static Delegate cb_getPeerInfo;
#pragma warning disable 0169
        /// <summary>
        /// Connector named in the Register attribute on PeerInfo; the delegate is built on first
        /// request and cached in cb_getPeerInfo afterwards.
        /// </summary>
        static Delegate GetGetPeerInfoHandler ()
        {
            if (cb_getPeerInfo == null)
                cb_getPeerInfo = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPeerInfo);
            return cb_getPeerInfo;
        }

        static IntPtr n_GetPeerInfo (IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer because the caller's reference belongs to that JNI call and must not
            // be deleted here.
            global::Com.Galvorio.Rcs.Call.ConfParticipant __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Hands Java a new local reference; a null PeerInfo becomes IntPtr.Zero, which is Java
            // null.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.PeerInfo);
        }
#pragma warning restore 0169

        static Delegate cb_getStatus;
#pragma warning disable 0169
        static Delegate GetGetStatusHandler ()
        {
            if (cb_getStatus == null)
                cb_getStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetStatus);
            return cb_getStatus;
        }

        static int n_GetStatus (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galvorio.Rcs.Call.ConfParticipant __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfParticipant> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.Status;
        }
#pragma warning restore 0169

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfParticipant']/constructor[@name='ConfParticipant' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
	[Register (".ctor", "(Ljava/lang/String;I)V", "")]
	public unsafe ConfParticipant (string p0, int p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// A non-zero handle means a Java object is already bound to this peer, so no second one is
		// created.
		if (Handle != IntPtr.Zero)
			return;

		// The finally block deletes this string reference whether or not construction throws, so
		// no local reference is left behind.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (native_p0);
			__args [1] = new JniArgumentValue (p1);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;I)V", GetType (), __args);
			// Binding the handle before the Java constructor runs lets callbacks made from that
			// constructor reach this peer.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;I)V", this, __args);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfParticipant']/method[@name='getPeerInfo' and count(parameter)=0]"
	public virtual unsafe global::Com.Galvorio.Rcs.Common.PeerInfo PeerInfo {
		[Register ("getPeerInfo", "()Lcom/galvorio/rcs/common/PeerInfo;", "GetGetPeerInfoHandler")]
		get {
			const string __id = "getPeerInfo.()Lcom/galvorio/rcs/common/PeerInfo;";
			try {
				// The call is virtual only when this object's runtime type is ConfParticipant. For
				// a subclass it is non-virtual, so an override that calls base does not loop back
				// into itself.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets the lookup reuse or create the PeerInfo wrapper and
				// release the local reference; a Java null yields null.
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Common.PeerInfo> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfParticipant']/method[@name='getStatus' and count(parameter)=0]"
	public virtual unsafe int Status {
		[Register ("getStatus", "()I", "GetGetStatusHandler")]
		get {
			const string __id = "getStatus.()I";
			try {
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			} finally {
			}
		}
	}

	internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/rcs/call/ConfParticipant", typeof (ConfParticipant));
    }
}
