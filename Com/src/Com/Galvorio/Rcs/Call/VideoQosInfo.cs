/*
 * Wraps a Java video QoS record as a managed subclass of AudioQosInfo and keeps no values of its
 * own. Every property read calls the matching Java getter over JNI, and every protected setter
 * passes its argument to the matching Java setter. The 14 getters return four doubles and ten
 * ints, and each has a setter of the same type. Calls from managed code into Java go through
 * _members, which resolves method ids from "name.signature" strings. In the other direction, each
 * member has a static handler named in its Register attribute that lazily builds a delegate to an
 * n_ method; Java uses it to reach a managed subclass override, and the n_ method finds the
 * managed peer and forwards the call.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Rcs.Call
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']"
    [global::Android.Runtime.Register("com/galvorio/rcs/call/VideoQosInfo", DoNotGenerateAcw = true)]
    public class VideoQosInfo : global::Com.Galvorio.Rcs.Call.AudioQosInfo
    {
        /// <summary>
        /// Declared new, so it hides the base class's class_ref; code that asks this type for its
        /// class gets the Java class held by _members rather than AudioQosInfo's.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                // The handle belongs to the JniPeerType inside _members, so callers must not
                // release it.
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Returning this class's table makes the runtime look up method ids for this instance
        /// under this Java class rather than the base class's.
        /// </summary>
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }
        /// <summary>
        /// Reports the Java class this type corresponds to. The runtime compares it with an
        /// instance's actual class to tell a plain instance from a managed subclass.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// The managed counterpart of ThresholdClass; both must describe the same pairing that
        /// _members was built with.
        /// </summary>
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java object instead of creating one, and transfer says whether the
        /// wrapper takes ownership of the reference. The runtime uses this constructor when it must
        /// make a managed wrapper for a Java object, as GetObject may do in the n_ callbacks below.
        /// </summary>
        protected VideoQosInfo(IntPtr javaReference, JniHandleOwnership transfer) : 
                base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java object through its Java no-argument constructor, whose JNI signature
        /// is ()V.
        /// </summary>
        [Register (".ctor", "()V", "")]
        public unsafe VideoQosInfo () : 
                base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Handle is already set when the Java side created the object first and this
            // constructor is only activating its managed peer. Returning here keeps a second Java
            // object from being created.
            if (Handle != IntPtr.Zero)
                return;

            // Passing GetType() rather than typeof(VideoQosInfo) lets a managed subclass get a
            // Java object of its own registered class, so its overrides are reachable from Java.
            JniObjectReference peerReference = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            // TransferLocalRef hands the local reference from StartCreateInstance to this peer,
            // which then owns it. This must happen before FinishCreateInstance, because that call
            // needs this instance to have a handle.
            SetHandle (
                    peerReference.Handle,
                    JniHandleOwnership.TransferLocalRef);
            // Completes the two-step creation started above. Both calls must use the same ()V
            // signature string.
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        /// <summary>
        /// Caches the delegate Java calls when a managed subclass overrides InteractionScore. It
        /// stays null until the handler first runs and is then reused.
        /// </summary>
        static Delegate cb_getInteractionScore;
        #pragma warning disable 0169
        /// <summary>
        /// Reached only by name, as the third argument of the Register attribute on
        /// InteractionScore, so no direct caller exists. On first use it wraps
        /// n_GetInteractionScore with JNINativeWrapper.CreateDelegate, which catches a managed
        /// exception at the JNI boundary instead of letting it unwind into Java.
        /// </summary>
        static Delegate GetGetInteractionScoreHandler ()
        {
            // The cast fixes the delegate shape to JNIEnv pointer, Java this and a double result,
            // matching the ()D signature. Any other shape would not match the native call.
            if (cb_getInteractionScore == null)
                cb_getInteractionScore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, double>) n_GetInteractionScore);
            return cb_getInteractionScore;
        }

        /// <summary>
        /// Entry point from Java for getInteractionScore. It resolves the managed peer of
        /// native__this and reads the property, so a subclass override runs.
        /// </summary>
        static double n_GetInteractionScore (IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer is used because native__this belongs to the JNI call frame, and the
            // peer must not free it.
            global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.InteractionScore;
        }
#pragma warning restore 0169

        /// <summary>
        /// Asks the Java object on every read and caches nothing on the managed side, so two reads
        /// can differ if the Java object's state changes between them.
        /// </summary>
        public virtual unsafe double InteractionScore {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getInteractionScore' and count(parameter)=0]"
            [Register ("getInteractionScore", "()D", "GetGetInteractionScoreHandler")]
			get {
				// The id is the Java method name, a dot, then its JNI signature. Here ()D means no
				// parameters and a double result, and _members resolves the method id from the
				// whole string.
				const string __id = "getInteractionScore.()D";
				try {
					// A plain instance gets an ordinary virtual call. For a managed subclass, the
					// library calls the Java method non-virtually, so an override that calls
					// base.InteractionScore does not loop back into itself. null means no
					// arguments.
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for the KeyRedundanceRate callback, filled once by the handler below.
		/// </summary>
		static Delegate cb_getKeyRedundanceRate;
		#pragma warning disable 0169
		/// <summary>
		/// Found by name through the Register attribute on KeyRedundanceRate, and builds the
		/// delegate only on the first request.
		/// </summary>
		static Delegate GetGetKeyRedundanceRateHandler ()
		{
			// Func<IntPtr, IntPtr, int> matches ()I. Java int and C# int are both 32-bit signed,
			// so values, including negatives, pass unchanged.
			if (cb_getKeyRedundanceRate == null)
				cb_getKeyRedundanceRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetKeyRedundanceRate);
			return cb_getKeyRedundanceRate;
		}

		/// <summary>
		/// Forwards a Java call of getKeyRedundanceRate to the managed property, where a subclass
		/// override takes effect.
		/// </summary>
		static int n_GetKeyRedundanceRate (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the reference is only borrowed for this call.
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.KeyRedundanceRate;
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Java getter's int as is; no range is checked here.
		/// </summary>
		public virtual unsafe int KeyRedundanceRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getKeyRedundanceRate' and count(parameter)=0]"
			[Register ("getKeyRedundanceRate", "()I", "GetGetKeyRedundanceRateHandler")]
			get {
				// Splits into getKeyRedundanceRate and ()I: no parameters, int result.
				const string __id = "getKeyRedundanceRate.()I";
				try {
					// The int counterpart of the double call the score getters use; it passes no
					// arguments.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Holds the NetLostPktCounts callback delegate once it is built.
		/// </summary>
		static Delegate cb_getNetLostPktCounts;
		#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on NetLostPktCounts and creates the delegate on first
		/// call only.
		/// </summary>
		static Delegate GetGetNetLostPktCountsHandler ()
		{
			if (cb_getNetLostPktCounts == null)
				cb_getNetLostPktCounts = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetNetLostPktCounts);
			return cb_getNetLostPktCounts;
		}

		/// <summary>
		/// Java-to-managed path for getNetLostPktCounts.
		/// </summary>
		static int n_GetNetLostPktCounts (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the existing managed peer, or creates a wrapper for it, without taking
			// ownership of the reference.
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.NetLostPktCounts;
		}
#pragma warning restore 0169

		/// <summary>
		/// The Java int result is passed through without conversion.
		/// </summary>
		public virtual unsafe int NetLostPktCounts {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getNetLostPktCounts' and count(parameter)=0]"
			[Register ("getNetLostPktCounts", "()I", "GetGetNetLostPktCountsHandler")]
			get {
				// getNetLostPktCounts with signature ()I.
				const string __id = "getNetLostPktCounts.()I";
				try {
					// Dispatches as InteractionScore does: virtual for a plain instance,
					// non-virtual into Java for a managed subclass.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for NoRefRedundanceRate.
		/// </summary>
		static Delegate cb_getNoRefRedundanceRate;
		#pragma warning disable 0169
		/// <summary>
		/// Lazily wraps n_GetNoRefRedundanceRate. Concurrent first calls can each build a delegate,
		/// and the last one assigned is kept.
		/// </summary>
		static Delegate GetGetNoRefRedundanceRateHandler ()
		{
			if (cb_getNoRefRedundanceRate == null)
				cb_getNoRefRedundanceRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetNoRefRedundanceRate);
			return cb_getNoRefRedundanceRate;
		}

		/// <summary>
		/// Lets Java reach an override of NoRefRedundanceRate.
		/// </summary>
		static int n_GetNoRefRedundanceRate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.NoRefRedundanceRate;
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the int from Java on each access.
		/// </summary>
		public virtual unsafe int NoRefRedundanceRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getNoRefRedundanceRate' and count(parameter)=0]"
			[Register ("getNoRefRedundanceRate", "()I", "GetGetNoRefRedundanceRateHandler")]
			get {
				// getNoRefRedundanceRate, signature ()I.
				const string __id = "getNoRefRedundanceRate.()I";
				try {
					// No arguments are passed, matching the empty parameter list in ()I.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for QualityScore, one of the four double members.
		/// </summary>
		static Delegate cb_getQualityScore;
		#pragma warning disable 0169
		/// <summary>
		/// Built once from n_GetQualityScore through the Register attribute on QualityScore.
		/// </summary>
		static Delegate GetGetQualityScoreHandler ()
		{
			// Double result, matching the D in ()D.
			if (cb_getQualityScore == null)
				cb_getQualityScore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, double>) n_GetQualityScore);
			return cb_getQualityScore;
		}

		/// <summary>
		/// Java calls this when a managed subclass overrides QualityScore.
		/// </summary>
		static double n_GetQualityScore (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.QualityScore;
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Java double unchanged, including NaN or infinity if Java returns them.
		/// </summary>
		public virtual unsafe double QualityScore {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getQualityScore' and count(parameter)=0]"
			[Register ("getQualityScore", "()D", "GetGetQualityScoreHandler")]
			get {
				// getQualityScore with signature ()D.
				const string __id = "getQualityScore.()D";
				try {
					// Uses the double invoker; using the int one with a ()D id would not match the
					// method's return type.
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for RecvFramRate.
		/// </summary>
		static Delegate cb_getRecvFramRate;
		#pragma warning disable 0169
		/// <summary>
		/// Creates the RecvFramRate delegate on first request.
		/// </summary>
		static Delegate GetGetRecvFramRateHandler ()
		{
			if (cb_getRecvFramRate == null)
				cb_getRecvFramRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRecvFramRate);
			return cb_getRecvFramRate;
		}

		/// <summary>
		/// Forwards getRecvFramRate calls from Java to the managed property.
		/// </summary>
		static int n_GetRecvFramRate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RecvFramRate;
		}
#pragma warning restore 0169

		/// <summary>
		/// The int comes straight from the Java getter.
		/// </summary>
		public virtual unsafe int RecvFramRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getRecvFramRate' and count(parameter)=0]"
			[Register ("getRecvFramRate", "()I", "GetGetRecvFramRateHandler")]
			get {
				// getRecvFramRate, signature ()I.
				const string __id = "getRecvFramRate.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for RecvResHeight.
		/// </summary>
		static Delegate cb_getRecvResHeight;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on RecvResHeight and built lazily.
		/// </summary>
		static Delegate GetGetRecvResHeightHandler ()
		{
			if (cb_getRecvResHeight == null)
				cb_getRecvResHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRecvResHeight);
			return cb_getRecvResHeight;
		}

		/// <summary>
		/// Java-to-managed path for getRecvResHeight.
		/// </summary>
		static int n_GetRecvResHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RecvResHeight;
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the height value from Java each time, with no bounds check.
		/// </summary>
		public virtual unsafe int RecvResHeight {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getRecvResHeight' and count(parameter)=0]"
			[Register ("getRecvResHeight", "()I", "GetGetRecvResHeightHandler")]
			get {
				// getRecvResHeight, signature ()I.
				const string __id = "getRecvResHeight.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for RecvResWidth.
		/// </summary>
		static Delegate cb_getRecvResWidth;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on RecvResWidth and built lazily.
		/// </summary>
		static Delegate GetGetRecvResWidthHandler ()
		{
			if (cb_getRecvResWidth == null)
				cb_getRecvResWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRecvResWidth);
			return cb_getRecvResWidth;
		}

		/// <summary>
		/// Java-to-managed path for getRecvResWidth.
		/// </summary>
		static int n_GetRecvResWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RecvResWidth;
		}
#pragma warning restore 0169

		/// <summary>
		/// Paired with RecvResHeight, but each value is a separate Java call, so a reader of both
		/// gets two independent reads.
		/// </summary>
		public virtual unsafe int RecvResWidth {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getRecvResWidth' and count(parameter)=0]"
			[Register ("getRecvResWidth", "()I", "GetGetRecvResWidthHandler")]
			get {
				// getRecvResWidth splits into the method name and ()I: no parameters, int result.
				const string __id = "getRecvResWidth.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for RefRedundanceRate.
		/// </summary>
		static Delegate cb_getRefRedundanceRate;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on RefRedundanceRate and built on first use.
		/// </summary>
		static Delegate GetGetRefRedundanceRateHandler ()
		{
			if (cb_getRefRedundanceRate == null)
				cb_getRefRedundanceRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRefRedundanceRate);
			return cb_getRefRedundanceRate;
		}

		/// <summary>
		/// Java-to-managed path for getRefRedundanceRate.
		/// </summary>
		static int n_GetRefRedundanceRate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.RefRedundanceRate;
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes the Java int through unchanged.
		/// </summary>
		public virtual unsafe int RefRedundanceRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getRefRedundanceRate' and count(parameter)=0]"
			[Register ("getRefRedundanceRate", "()I", "GetGetRefRedundanceRateHandler")]
			get {
				// getRefRedundanceRate, signature ()I.
				const string __id = "getRefRedundanceRate.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for SendFramRate.
		/// </summary>
		static Delegate cb_getSendFramRate;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SendFramRate and built lazily.
		/// </summary>
		static Delegate GetGetSendFramRateHandler ()
		{
			if (cb_getSendFramRate == null)
				cb_getSendFramRate = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSendFramRate);
			return cb_getSendFramRate;
		}

		/// <summary>
		/// Java-to-managed path for getSendFramRate.
		/// </summary>
		static int n_GetSendFramRate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SendFramRate;
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the int from the Java object on each access.
		/// </summary>
		public virtual unsafe int SendFramRate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getSendFramRate' and count(parameter)=0]"
			[Register ("getSendFramRate", "()I", "GetGetSendFramRateHandler")]
			get {
				// getSendFramRate, signature ()I.
				const string __id = "getSendFramRate.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for SendResHeight.
		/// </summary>
		static Delegate cb_getSendResHeight;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SendResHeight and built lazily.
		/// </summary>
		static Delegate GetGetSendResHeightHandler ()
		{
			if (cb_getSendResHeight == null)
				cb_getSendResHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSendResHeight);
			return cb_getSendResHeight;
		}

		/// <summary>
		/// Java-to-managed path for getSendResHeight.
		/// </summary>
		static int n_GetSendResHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SendResHeight;
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the int from Java with no bounds check.
		/// </summary>
		public virtual unsafe int SendResHeight {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getSendResHeight' and count(parameter)=0]"
			[Register ("getSendResHeight", "()I", "GetGetSendResHeightHandler")]
			get {
				// getSendResHeight, signature ()I.
				const string __id = "getSendResHeight.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for SendResWidth.
		/// </summary>
		static Delegate cb_getSendResWidth;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SendResWidth and built lazily.
		/// </summary>
		static Delegate GetGetSendResWidthHandler ()
		{
			if (cb_getSendResWidth == null)
				cb_getSendResWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetSendResWidth);
			return cb_getSendResWidth;
		}

		/// <summary>
		/// Java-to-managed path for getSendResWidth.
		/// </summary>
		static int n_GetSendResWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SendResWidth;
		}
#pragma warning restore 0169

		/// <summary>
		/// Like the other send and receive sizes, it is read through its own separate Java call.
		/// </summary>
		public virtual unsafe int SendResWidth {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getSendResWidth' and count(parameter)=0]"
			[Register ("getSendResWidth", "()I", "GetGetSendResWidthHandler")]
			get {
				// getSendResWidth, signature ()I.
				const string __id = "getSendResWidth.()I";
				try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for ViewScore, a double member.
		/// </summary>
		static Delegate cb_getViewScore;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on ViewScore and built lazily.
		/// </summary>
		static Delegate GetGetViewScoreHandler ()
		{
			// The double result shape matches ()D.
			if (cb_getViewScore == null)
				cb_getViewScore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, double>) n_GetViewScore);
			return cb_getViewScore;
		}

		/// <summary>
		/// Java-to-managed path for getViewScore.
		/// </summary>
		static double n_GetViewScore (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ViewScore;
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Java double as is.
		/// </summary>
		public virtual unsafe double ViewScore {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getViewScore' and count(parameter)=0]"
			[Register ("getViewScore", "()D", "GetGetViewScoreHandler")]
			get {
				// getViewScore, signature ()D.
				const string __id = "getViewScore.()D";
				try {
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// Callback cache for VmosScore, the last of the four double getters.
		/// </summary>
		static Delegate cb_getVmosScore;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on VmosScore and built lazily.
		/// </summary>
		static Delegate GetGetVmosScoreHandler ()
		{
			if (cb_getVmosScore == null)
				cb_getVmosScore = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, double>) n_GetVmosScore);
			return cb_getVmosScore;
		}

		/// <summary>
		/// Java-to-managed path for getVmosScore.
		/// </summary>
		static double n_GetVmosScore (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.VmosScore;
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Java double as is.
		/// </summary>
		public virtual unsafe double VmosScore {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='getVmosScore' and count(parameter)=0]"
			[Register ("getVmosScore", "()D", "GetGetVmosScoreHandler")]
			get {
				// getVmosScore, signature ()D.
				const string __id = "getVmosScore.()D";
				try {
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		/// <summary>
		/// The _D suffix mirrors the single double parameter in the (D)V signature and keeps this
		/// cache apart from the getter's. Every setter in this class is protected, so only
		/// subclasses can set values from managed code.
		/// </summary>
		static Delegate cb_setInteractionScore_D;
		#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on SetInteractionScore. Action is used because the Java
		/// method returns void.
		/// </summary>
		static Delegate GetSetInteractionScore_DHandler ()
		{
			// Action<IntPtr, IntPtr, double> matches (D)V: JNIEnv pointer, Java this, one double
			// and no result.
			if (cb_setInteractionScore_D == null)
				cb_setInteractionScore_D = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double>) n_SetInteractionScore_D);
			return cb_setInteractionScore_D;
		}

		/// <summary>
		/// When Java calls setInteractionScore on a managed subclass, the double arrives as p0 and
		/// is handed unchanged to the override.
		/// </summary>
		static void n_SetInteractionScore_D (IntPtr jnienv, IntPtr native__this, double p0)
		{
			// DoNotTransfer is used because the reference is borrowed from the JNI frame.
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetInteractionScore (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setInteractionScore' and count(parameter)=1 and parameter[1][@type='double']]"
		[Register ("setInteractionScore", "(D)V", "GetSetInteractionScore_DHandler")]
		protected virtual unsafe void SetInteractionScore (double p0)
		{
			// (D)V means one double parameter and no result.
			const string __id = "setInteractionScore.(D)V";
			try {
				// stackalloc places the one-slot argument array on this call's stack. It is valid
				// only until the method returns, and the Java call finishes before then.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Stores p0 as a JNI double. The slot's type must match the D in the signature.
				__args [0] = new JniArgumentValue (p0);
				// Dispatches like the getters: virtual for a plain instance, non-virtual for a
				// managed subclass, so an override calling base does not recurse.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetKeyRedundanceRate; the _I suffix reflects its int parameter.
		/// </summary>
		static Delegate cb_setKeyRedundanceRate_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetKeyRedundanceRate and built lazily.
		/// </summary>
		static Delegate GetSetKeyRedundanceRate_IHandler ()
		{
			if (cb_setKeyRedundanceRate_I == null)
				cb_setKeyRedundanceRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetKeyRedundanceRate_I);
			return cb_setKeyRedundanceRate_I;
		}

		/// <summary>
		/// Passes the Java int from setKeyRedundanceRate to the managed setter unchanged.
		/// </summary>
		static void n_SetKeyRedundanceRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetKeyRedundanceRate (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setKeyRedundanceRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setKeyRedundanceRate", "(I)V", "GetSetKeyRedundanceRate_IHandler")]
		protected virtual unsafe void SetKeyRedundanceRate (int p0)
		{
			// (I)V means one int parameter and no result.
			const string __id = "setKeyRedundanceRate.(I)V";
			try {
				// One argument slot, matching the single parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Wraps the 32-bit int, which Java receives with the same value.
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetNetLostPktCounts.
		/// </summary>
		static Delegate cb_setNetLostPktCounts_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetNetLostPktCounts and built lazily.
		/// </summary>
		static Delegate GetSetNetLostPktCounts_IHandler ()
		{
			if (cb_setNetLostPktCounts_I == null)
				cb_setNetLostPktCounts_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetNetLostPktCounts_I);
			return cb_setNetLostPktCounts_I;
		}

		/// <summary>
		/// Java-to-managed path for setNetLostPktCounts.
		/// </summary>
		static void n_SetNetLostPktCounts_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetNetLostPktCounts (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setNetLostPktCounts' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setNetLostPktCounts", "(I)V", "GetSetNetLostPktCounts_IHandler")]
		protected virtual unsafe void SetNetLostPktCounts (int p0)
		{
			// setNetLostPktCounts, signature (I)V.
			const string __id = "setNetLostPktCounts.(I)V";
			try {
				// The array lives on the stack only for this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetNoRefRedundanceRate.
		/// </summary>
		static Delegate cb_setNoRefRedundanceRate_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetNoRefRedundanceRate and built lazily.
		/// </summary>
		static Delegate GetSetNoRefRedundanceRate_IHandler ()
		{
			if (cb_setNoRefRedundanceRate_I == null)
				cb_setNoRefRedundanceRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetNoRefRedundanceRate_I);
			return cb_setNoRefRedundanceRate_I;
		}

		/// <summary>
		/// Java-to-managed path for setNoRefRedundanceRate.
		/// </summary>
		static void n_SetNoRefRedundanceRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetNoRefRedundanceRate (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setNoRefRedundanceRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setNoRefRedundanceRate", "(I)V", "GetSetNoRefRedundanceRate_IHandler")]
		protected virtual unsafe void SetNoRefRedundanceRate (int p0)
		{
			// setNoRefRedundanceRate, signature (I)V.
			const string __id = "setNoRefRedundanceRate.(I)V";
			try {
				// One stack slot for the single int.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetQualityScore.
		/// </summary>
		static Delegate cb_setQualityScore_D;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetQualityScore and built lazily.
		/// </summary>
		static Delegate GetSetQualityScore_DHandler ()
		{
			if (cb_setQualityScore_D == null)
				cb_setQualityScore_D = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double>) n_SetQualityScore_D);
			return cb_setQualityScore_D;
		}

		/// <summary>
		/// Forwards the double from Java to the managed setter.
		/// </summary>
		static void n_SetQualityScore_D (IntPtr jnienv, IntPtr native__this, double p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetQualityScore (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setQualityScore' and count(parameter)=1 and parameter[1][@type='double']]"
		[Register ("setQualityScore", "(D)V", "GetSetQualityScore_DHandler")]
		protected virtual unsafe void SetQualityScore (double p0)
		{
			// setQualityScore, signature (D)V.
			const string __id = "setQualityScore.(D)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A double slot, matching the D parameter.
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetRecvFramRate.
		/// </summary>
		static Delegate cb_setRecvFramRate_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetRecvFramRate and built lazily.
		/// </summary>
		static Delegate GetSetRecvFramRate_IHandler ()
		{
			if (cb_setRecvFramRate_I == null)
				cb_setRecvFramRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRecvFramRate_I);
			return cb_setRecvFramRate_I;
		}

		/// <summary>
		/// Java-to-managed path for setRecvFramRate.
		/// </summary>
		static void n_SetRecvFramRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetRecvFramRate (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setRecvFramRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setRecvFramRate", "(I)V", "GetSetRecvFramRate_IHandler")]
		protected virtual unsafe void SetRecvFramRate (int p0)
		{
			// setRecvFramRate, signature (I)V.
			const string __id = "setRecvFramRate.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetRecvResHeight.
		/// </summary>
		static Delegate cb_setRecvResHeight_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetRecvResHeight and built lazily.
		/// </summary>
		static Delegate GetSetRecvResHeight_IHandler ()
		{
			if (cb_setRecvResHeight_I == null)
				cb_setRecvResHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRecvResHeight_I);
			return cb_setRecvResHeight_I;
		}

		/// <summary>
		/// Java-to-managed path for setRecvResHeight.
		/// </summary>
		static void n_SetRecvResHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetRecvResHeight (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setRecvResHeight' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setRecvResHeight", "(I)V", "GetSetRecvResHeight_IHandler")]
		protected virtual unsafe void SetRecvResHeight (int p0)
		{
			// setRecvResHeight, signature (I)V.
			const string __id = "setRecvResHeight.(I)V";
			try {
				// One stack slot for the int argument.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetRecvResWidth.
		/// </summary>
		static Delegate cb_setRecvResWidth_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetRecvResWidth and built lazily.
		/// </summary>
		static Delegate GetSetRecvResWidth_IHandler ()
		{
			if (cb_setRecvResWidth_I == null)
				cb_setRecvResWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRecvResWidth_I);
			return cb_setRecvResWidth_I;
		}

		/// <summary>
		/// Java-to-managed path for setRecvResWidth.
		/// </summary>
		static void n_SetRecvResWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetRecvResWidth (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setRecvResWidth' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setRecvResWidth", "(I)V", "GetSetRecvResWidth_IHandler")]
		protected virtual unsafe void SetRecvResWidth (int p0)
		{
			// setRecvResWidth, signature (I)V.
			const string __id = "setRecvResWidth.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetRefRedundanceRate.
		/// </summary>
		static Delegate cb_setRefRedundanceRate_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetRefRedundanceRate and built lazily.
		/// </summary>
		static Delegate GetSetRefRedundanceRate_IHandler ()
		{
			if (cb_setRefRedundanceRate_I == null)
				cb_setRefRedundanceRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetRefRedundanceRate_I);
			return cb_setRefRedundanceRate_I;
		}

		/// <summary>
		/// Java-to-managed path for setRefRedundanceRate.
		/// </summary>
		static void n_SetRefRedundanceRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetRefRedundanceRate (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setRefRedundanceRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setRefRedundanceRate", "(I)V", "GetSetRefRedundanceRate_IHandler")]
		protected virtual unsafe void SetRefRedundanceRate (int p0)
		{
			// setRefRedundanceRate, signature (I)V.
			const string __id = "setRefRedundanceRate.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetSendFramRate.
		/// </summary>
		static Delegate cb_setSendFramRate_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetSendFramRate and built lazily.
		/// </summary>
		static Delegate GetSetSendFramRate_IHandler ()
		{
			if (cb_setSendFramRate_I == null)
				cb_setSendFramRate_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSendFramRate_I);
			return cb_setSendFramRate_I;
		}

		/// <summary>
		/// Java-to-managed path for setSendFramRate.
		/// </summary>
		static void n_SetSendFramRate_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetSendFramRate (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setSendFramRate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setSendFramRate", "(I)V", "GetSetSendFramRate_IHandler")]
		protected virtual unsafe void SetSendFramRate (int p0)
		{
			// setSendFramRate, signature (I)V.
			const string __id = "setSendFramRate.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetSendResHeight.
		/// </summary>
		static Delegate cb_setSendResHeight_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetSendResHeight and built lazily.
		/// </summary>
		static Delegate GetSetSendResHeight_IHandler ()
		{
			if (cb_setSendResHeight_I == null)
				cb_setSendResHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSendResHeight_I);
			return cb_setSendResHeight_I;
		}

		/// <summary>
		/// Java-to-managed path for setSendResHeight.
		/// </summary>
		static void n_SetSendResHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetSendResHeight (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setSendResHeight' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setSendResHeight", "(I)V", "GetSetSendResHeight_IHandler")]
		protected virtual unsafe void SetSendResHeight (int p0)
		{
			// setSendResHeight, signature (I)V.
			const string __id = "setSendResHeight.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetSendResWidth.
		/// </summary>
		static Delegate cb_setSendResWidth_I;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetSendResWidth and built lazily.
		/// </summary>
		static Delegate GetSetSendResWidth_IHandler ()
		{
			if (cb_setSendResWidth_I == null)
				cb_setSendResWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSendResWidth_I);
			return cb_setSendResWidth_I;
		}

		/// <summary>
		/// Java-to-managed path for setSendResWidth.
		/// </summary>
		static void n_SetSendResWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetSendResWidth (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setSendResWidth' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setSendResWidth", "(I)V", "GetSetSendResWidth_IHandler")]
		protected virtual unsafe void SetSendResWidth (int p0)
		{
			// setSendResWidth, signature (I)V.
			const string __id = "setSendResWidth.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetViewScore, a double setter.
		/// </summary>
		static Delegate cb_setViewScore_D;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetViewScore and built lazily.
		/// </summary>
		static Delegate GetSetViewScore_DHandler ()
		{
			if (cb_setViewScore_D == null)
				cb_setViewScore_D = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double>) n_SetViewScore_D);
			return cb_setViewScore_D;
		}

		/// <summary>
		/// Java-to-managed path for setViewScore.
		/// </summary>
		static void n_SetViewScore_D (IntPtr jnienv, IntPtr native__this, double p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetViewScore (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setViewScore' and count(parameter)=1 and parameter[1][@type='double']]"
		[Register ("setViewScore", "(D)V", "GetSetViewScore_DHandler")]
		protected virtual unsafe void SetViewScore (double p0)
		{
			// setViewScore, signature (D)V.
			const string __id = "setViewScore.(D)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Callback cache for SetVmosScore, the last double setter.
		/// </summary>
		static Delegate cb_setVmosScore_D;
		#pragma warning disable 0169
		/// <summary>
		/// Registered by name on SetVmosScore and built lazily.
		/// </summary>
		static Delegate GetSetVmosScore_DHandler ()
		{
			if (cb_setVmosScore_D == null)
				cb_setVmosScore_D = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double>) n_SetVmosScore_D);
			return cb_setVmosScore_D;
		}

		/// <summary>
		/// Java-to-managed path for setVmosScore.
		/// </summary>
		static void n_SetVmosScore_D (IntPtr jnienv, IntPtr native__this, double p0)
		{
			global::Com.Galvorio.Rcs.Call.VideoQosInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Call.VideoQosInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetVmosScore (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.call']/class[@name='VideoQosInfo']/method[@name='setVmosScore' and count(parameter)=1 and parameter[1][@type='double']]"
		[Register ("setVmosScore", "(D)V", "GetSetVmosScore_DHandler")]
		protected virtual unsafe void SetVmosScore (double p0)
		{
			// setVmosScore, signature (D)V.
			const string __id = "setVmosScore.(D)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The double is stored in the single stack slot.
				__args [0] = new JniArgumentValue (p0);
				// Passes the one-slot array to Java's setVmosScore; the value is read before the
				// stack memory goes away.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		/// <summary>
		/// This table ties the Java class name "com/galvorio/rcs/call/VideoQosInfo" to this managed
		/// type. Every method lookup in this class goes through it, so the name must match the one
		/// in the Register attribute on the class, or no method ids can be resolved.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/rcs/call/VideoQosInfo", typeof (VideoQosInfo));
	}
}
