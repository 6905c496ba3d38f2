/*
 * Wraps a Java object built from a SurfaceView and a long, so managed code can read or replace its
 * RemoteVideoView and its long StrmLabel through JNI. Getters and setters resolve Java methods by
 * "name.signature" ids in the shared static _members table and invoke them on this instance's
 * handle. Each accessor also has a connector and an n_ callback, so Java calls on an object backed
 * by a managed subclass reach the managed override. Every callback unwraps this, converts its
 * argument and then calls the property.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Rcs.Call
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfWindowParams']"
    [global::Android.Runtime.Register ("com/galvorio/rcs/call/ConfWindowParams", DoNotGenerateAcw=true)]
    public class ConfWindowParams : global::Java.Lang.Object, global::Java.IO.ISerializable {
        /// <summary>
        /// JNI handle of the Java class, resolved through _members and shared by all instances.
        /// </summary>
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

        /// <summary>
        /// Wraps an existing Java reference; transfer says whether this wrapper takes ownership of
        /// the reference and releases it on disposal.
        /// </summary>
        protected ConfWindowParams (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) 
		{
        }

        static Delegate cb_getRemoteVideoView;
#pragma warning disable 0169
        /// <summary>
        /// Builds the getter's callback delegate on first request and caches it in
        /// cb_getRemoteVideoView.
        /// </summary>
        static Delegate GetGetRemoteVideoViewHandler ()
        {
            if (cb_getRemoteVideoView == null)
                cb_getRemoteVideoView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRemoteVideoView);
            return cb_getRemoteVideoView;
        }

        static IntPtr n_GetRemoteVideoView (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galvorio.Rcs.Call.ConfWindowParams __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfWindowParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Java receives a new local reference; a null view comes back as IntPtr.Zero, which is
            // Java null.
            return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.RemoteVideoView);
        }
#pragma warning restore 0169

        static Delegate cb_setRemoteVideoView_Landroid_view_SurfaceView_;
#pragma warning disable 0169
        static Delegate GetSetRemoteVideoView_Landroid_view_SurfaceView_Handler ()
        {
            if (cb_setRemoteVideoView_Landroid_view_SurfaceView_ == null)
                cb_setRemoteVideoView_Landroid_view_SurfaceView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRemoteVideoView_Landroid_view_SurfaceView_);
            return cb_setRemoteVideoView_Landroid_view_SurfaceView_;
        }

        static void n_SetRemoteVideoView_Landroid_view_SurfaceView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Com.Galvorio.Rcs.Call.ConfWindowParams __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfWindowParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // DoNotTransfer because the argument reference belongs to the Java caller; the lookup
            // reuses or creates a SurfaceView peer without deleting that reference.
            global::Android.Views.SurfaceView p0 = global::Java.Lang.Object.GetObject<global::Android.Views.SurfaceView> (native_p0, JniHandleOwnership.DoNotTransfer);
            // Going through the virtual property lets a managed override of the setter receive the
            // call.
            __this.RemoteVideoView = p0;
        }
#pragma warning restore 0169

        static Delegate cb_getStrmLabel;
#pragma warning disable 0169
        static Delegate GetGetStrmLabelHandler ()
        {
            if (cb_getStrmLabel == null)
                cb_getStrmLabel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetStrmLabel);
            return cb_getStrmLabel;
        }

        /// <summary>
        /// A long crosses JNI as a jlong directly, so no handle conversion is needed.
        /// </summary>
        static long n_GetStrmLabel (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galvorio.Rcs.Call.ConfWindowParams __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfWindowParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StrmLabel;
        }
#pragma warning restore 0169

        static Delegate cb_setStrmLabel_J;
#pragma warning disable 0169
        static Delegate GetSetStrmLabel_JHandler ()
        {
            if (cb_setStrmLabel_J == null)
                cb_setStrmLabel_J = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, long>) n_SetStrmLabel_J);
            return cb_setStrmLabel_J;
        }

        static void n_SetStrmLabel_J (IntPtr jnienv, IntPtr native__this, long p0)
        {
            global::Com.Galvorio.Rcs.Call.ConfWindowParams __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.ConfWindowParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.StrmLabel = p0;
        }
#pragma warning restore 0169

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfWindowParams']/constructor[@name='ConfWindowParams' and count(parameter)=2 and parameter[1][@type='android.view.SurfaceView'] and parameter[2][@type='long']]"
	[Register (".ctor", "(Landroid/view/SurfaceView;J)V", "")]
	public unsafe ConfWindowParams (global::Android.Views.SurfaceView p0, long p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// A non-zero handle means a Java object is already bound to this peer, so none is created.
		if (Handle != IntPtr.Zero)
			return;

		JniArgumentValue* __args = stackalloc JniArgumentValue [2];
		// A null view is passed as IntPtr.Zero, which is Java null. Otherwise the view's existing
		// handle is passed, so no local reference is created here and nothing has to be freed
		// afterwards, unlike a string argument.
		__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
		__args [1] = new JniArgumentValue (p1);
		// Allocates the Java object for the runtime type, so a managed subclass gets its own
		// registered Java class.
		var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/view/SurfaceView;J)V", GetType (), __args);
		// Binding the handle before the Java constructor runs lets callbacks made from that
		// constructor reach this peer.
		SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
		// Runs the (SurfaceView, long) Java constructor on the allocated object.
		_members.InstanceMethods.FinishCreateInstance ("(Landroid/view/SurfaceView;J)V", this, __args);
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfWindowParams']/method[@name='getRemoteVideoView' and count(parameter)=0]"
	public virtual unsafe global::Android.Views.SurfaceView RemoteVideoView {
		[Register ("getRemoteVideoView", "()Landroid/view/SurfaceView;", "GetGetRemoteVideoViewHandler")]
		get {
			const string __id = "getRemoteVideoView.()Landroid/view/SurfaceView;";
			try {
				// Virtual dispatch is used only when the runtime type is ConfWindowParams. A
				// subclass gets a non-virtual call, so an override that calls base does not
				// recurse.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets the lookup reuse or create the SurfaceView wrapper and
				// release the reference; a Java null yields null.
				return global::Java.Lang.Object.GetObject<global::Android.Views.SurfaceView> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		[Register ("setRemoteVideoView", "(Landroid/view/SurfaceView;)V", "GetSetRemoteVideoView_Landroid_view_SurfaceView_Handler")] set {
			const string __id = "setRemoteVideoView.(Landroid/view/SurfaceView;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Assigning null passes Java null to setRemoteVideoView.
				__args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='ConfWindowParams']/method[@name='getStrmLabel' and count(parameter)=0]"
	public virtual unsafe long StrmLabel {
		[Register ("getStrmLabel", "()J", "GetGetStrmLabelHandler")]
		get {
			const string __id = "getStrmLabel.()J";
			try {
				return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			} finally {
			}
		}
		[Register ("setStrmLabel", "(J)V", "GetSetStrmLabel_JHandler")] set {
			const string __id = "setStrmLabel.(J)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}

	/// <summary>
	/// Ties the Java class name to this managed type; every id lookup, constructor call and
	/// class_ref read goes through this table.
	/// </summary>
	internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/rcs/call/ConfWindowParams", typeof (ConfWindowParams));
    }
}
