/*
 * Exposes a Java class's static methods to managed code over JNI. Each call packs its arguments
 * into a stack-allocated JniArgumentValue array and invokes the Java method through the shared
 * _members table, using a key built from the method name and its JNI signature. String arguments
 * become Java local references before the call and are released in a finally block, so they are
 * freed even if the Java side throws. Managed code holds no state of its own here; any state the
 * static methods share lives on the Java side.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Rcs.Upgrade {
	[global::Android.Runtime.Register ("com/galvorio/rcs/upgrade/UpgradeApi", DoNotGenerateAcw=true)]
	public class UpgradeApi : global::Java.Lang.Object {
		/// <summary>
		/// Caches the JNI class lookup and method IDs for this Java class; every member below goes
		/// through it, so the class path must match the Register attribute above.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/rcs/upgrade/UpgradeApi", typeof (UpgradeApi));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report this binding's own Java class and managed type,
		/// so the runtime can tell an instance of this exact type from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer decides whether this wrapper takes ownership
		/// of that handle.
		/// </summary>
		protected UpgradeApi (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe UpgradeApi ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already set means the Java object already exists, so constructing a second
			// one would orphan it.
			if (Handle != IntPtr.Zero)
				return;

			// The Java object is built with the no-argument constructor. SetHandle must bind it to
			// this peer before FinishCreateInstance runs, and TransferLocalRef hands the local
			// reference to the wrapper.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		public static unsafe bool CheckingStatus {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='getCheckingStatus' and count(parameter)=0]"
			[Register ("getCheckingStatus", "()Z", "")]
			get {
				// Calls the Java static getter on every read; nothing is cached on the managed
				// side.
				return _members.StaticMethods.InvokeBooleanMethod ("getCheckingStatus.()Z", null);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='checkNewVersion' and count(parameter)=0]"
		[Register ("checkNewVersion", "()I", "")]
		public static unsafe int CheckNewVersion ()
		{
			// Returns the Java method's int unchanged; what its values mean is defined in Java.
			return _members.StaticMethods.InvokeInt32Method ("checkNewVersion.()I", null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='checkNewVersionNonAuth' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("checkNewVersionNonAuth", "(Ljava/lang/String;)I", "")]
		public static unsafe int CheckNewVersionNonAuth (string? p0)
		{
			var native_p0 = JNIEnv.NewString (p0);
			try {
				// One slot for the single string argument; the stack memory ends with the call, so
				// nothing needs freeing.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				return _members.StaticMethods.InvokeInt32Method ("checkNewVersionNonAuth.(Ljava/lang/String;)I", __args);
			} finally {
				// Runs whether or not the Java call threw, so the local reference created above
				// never outlives this method.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "")]
		public static unsafe void Init (global::Android.Content.Context? p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null context is sent as a zero handle, which Java sees as null. Otherwise the
			// peer's existing handle is borrowed, so no new reference is made and none has to be
			// deleted.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.StaticMethods.InvokeVoidMethod ("init.(Landroid/content/Context;)V", __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='notifyUpgradeResult' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("notifyUpgradeResult", "(I)I", "")]
		public static unsafe int NotifyUpgradeResult (int p0)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			// The returned int comes straight from Java; this wrapper neither checks nor maps it.
			return _members.StaticMethods.InvokeInt32Method ("notifyUpgradeResult.(I)I", __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeApi']/method[@name='setLanguageAndCountry' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("setLanguageAndCountry", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
		public static unsafe void SetLanguageAndCountry (string? p0, string? p1)
		{
			var native_p0 = JNIEnv.NewString (p0);
			var native_p1 = JNIEnv.NewString (p1);
			try {
				// Slot order must follow the signature: p0 fills the first String parameter and p1
				// the second.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.StaticMethods.InvokeVoidMethod ("setLanguageAndCountry.(Ljava/lang/String;Ljava/lang/String;)V", __args);
			} finally {
				// Both local references are released here, even when the Java call fails.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}
	}
}
