/*
 * Wraps a serializable Java record of upgrade details so managed code can read it and also
 * subclass it. Each getter calls the Java getter virtually through _members. String results are
 * copied into managed strings with TransferLocalRef, so their local references are freed. Each
 * Java method also has a static n_ callback and a delegate in a cb_ field, created on first
 * request. The third argument of Register names the method that returns that delegate, so Java
 * calls reach a managed override. The setters and the seven-argument constructor are protected, so
 * from managed code only subclasses can fill the object.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.IO;

namespace Com.Galvorio.Rcs.Upgrade {
	[global::Android.Runtime.Register ("com/galvorio/rcs/upgrade/UpgradeInfo", DoNotGenerateAcw=true)]
	public class UpgradeInfo : global::Java.Lang.Object, global::Java.IO.ISerializable {
		/// <summary>
		/// Holds the JNI class and method lookups that every member below uses; the class path must
		/// match the Register attribute on the type.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/rcs/upgrade/UpgradeInfo", typeof (UpgradeInfo));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Lets the runtime tell this exact binding type from a managed subclass when it chooses
		/// how to dispatch calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Adopts an existing Java reference; transfer says whether this wrapper now owns it.
		/// </summary>
		protected UpgradeInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)V", "")]
		protected unsafe UpgradeInfo (string? p0, string? p1, string? p2, string? p3, string? p4, int p5, string? p6)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object already backs this peer, so no
			// second one is created.
			if (Handle != IntPtr.Zero)
				return;

			// p5 is an int and travels by value, so only the six string arguments need local
			// references.
			var native_p0 = JNIEnv.NewString (p0);
			var native_p1 = JNIEnv.NewString (p1);
			var native_p2 = JNIEnv.NewString (p2);
			var native_p3 = JNIEnv.NewString (p3);
			var native_p4 = JNIEnv.NewString (p4);
			var native_p6 = JNIEnv.NewString (p6);
			try {
				// Seven slots in signature order: five strings, the int in slot 5, then the last
				// string in slot 6.
				JniArgumentValue* __args = stackalloc JniArgumentValue [7];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (native_p3);
				__args [4] = new JniArgumentValue (native_p4);
				__args [5] = new JniArgumentValue (p5);
				__args [6] = new JniArgumentValue (native_p6);
				// The same signature string must reach both StartCreateInstance and
				// FinishCreateInstance, or the two would disagree about which Java constructor is
				// meant.
				var __o = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)V", GetType (), __args);
				// The handle is bound to this peer before FinishCreateInstance runs, and the
				// wrapper takes over the local reference.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)V", this, __args);
			} finally {
				// Each string reference is freed even if construction throws; the int needs no
				// cleanup.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				JNIEnv.DeleteLocalRef (native_p3);
				JNIEnv.DeleteLocalRef (native_p4);
				JNIEnv.DeleteLocalRef (native_p6);
			}
		}

		/// <summary>
		/// Holds the callback delegate for getForceUpgradeFlag once it is first requested, so later
		/// registrations reuse the same delegate.
		/// </summary>
		static Delegate cb_getForceUpgradeFlag;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on ForceUpgradeFlag; the runtime calls it when it binds
		/// Java's getForceUpgradeFlag to a managed override.
		/// </summary>
		static Delegate GetGetForceUpgradeFlagHandler ()
		{
			if (cb_getForceUpgradeFlag == null)
				cb_getForceUpgradeFlag = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetForceUpgradeFlag);
			return cb_getForceUpgradeFlag;
		}

		/// <summary>
		/// Java calls this when a managed subclass overrides the getter. It finds the managed peer
		/// for native__this without taking ownership, then reads the virtual property, which runs
		/// the override.
		/// </summary>
		static int n_GetForceUpgradeFlag (IntPtr jnienv, IntPtr native__this)
		{
			return Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).ForceUpgradeFlag;
		}
#pragma warning restore 0169

		public virtual unsafe int ForceUpgradeFlag {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getForceUpgradeFlag' and count(parameter)=0]"
			[Register ("getForceUpgradeFlag", "()I", "GetGetForceUpgradeFlagHandler")]
			get {
				// Dispatches through Java, so the int comes from whichever getForceUpgradeFlag
				// implementation the object has.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getForceUpgradeFlag.()I", this, null);
			}
		}

		/// <summary>
		/// Holds the getNewVersion callback delegate once it is first built; it is used only when a
		/// managed subclass overrides NewVersion.
		/// </summary>
		static Delegate cb_getNewVersion;
#pragma warning disable 0169
		static Delegate GetGetNewVersionHandler ()
		{
			if (cb_getNewVersion == null)
				cb_getNewVersion = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNewVersion);
			return cb_getNewVersion;
		}

		/// <summary>
		/// Reads the managed property, which may be overridden, and turns the result into a new
		/// Java string to return across JNI.
		/// </summary>
		static IntPtr n_GetNewVersion (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NewVersion);
		}
#pragma warning restore 0169

		public virtual unsafe string NewVersion {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getNewVersion' and count(parameter)=0]"
			[Register ("getNewVersion", "()Ljava/lang/String;", "GetGetNewVersionHandler")]
			get {
				// TransferLocalRef lets GetString delete the Java local reference once the text
				// has been copied into a managed string.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getNewVersion.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the getNewVersionDesc callback delegate, following the same create-once pattern as
		/// the getters above.
		/// </summary>
		static Delegate cb_getNewVersionDesc;
#pragma warning disable 0169
		static Delegate GetGetNewVersionDescHandler ()
		{
			if (cb_getNewVersionDesc == null)
				cb_getNewVersionDesc = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNewVersionDesc);
			return cb_getNewVersionDesc;
		}

		/// <summary>
		/// Java enters here for an overridden NewVersionDesc; the managed string goes back to Java
		/// as a new Java string.
		/// </summary>
		static IntPtr n_GetNewVersionDesc (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).NewVersionDesc);
		}
#pragma warning restore 0169

		public virtual unsafe string NewVersionDesc {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getNewVersionDesc' and count(parameter)=0]"
			[Register ("getNewVersionDesc", "()Ljava/lang/String;", "GetGetNewVersionDescHandler")]
			get {
				// Copies the Java result and frees its local reference in the same step.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getNewVersionDesc.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the getUrl2Md5 callback delegate for managed overrides of Url2Md5.
		/// </summary>
		static Delegate cb_getUrl2Md5;
#pragma warning disable 0169
		static Delegate GetGetUrl2Md5Handler ()
		{
			if (cb_getUrl2Md5 == null)
				cb_getUrl2Md5 = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUrl2Md5);
			return cb_getUrl2Md5;
		}

		/// <summary>
		/// Finds the managed peer without owning native__this and returns its Url2Md5 value to Java
		/// as a new Java string.
		/// </summary>
		static IntPtr n_GetUrl2Md5 (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Url2Md5);
		}
#pragma warning restore 0169

		public virtual unsafe string Url2Md5 {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getUrl2Md5' and count(parameter)=0]"
			[Register ("getUrl2Md5", "()Ljava/lang/String;", "GetGetUrl2Md5Handler")]
			get {
				// Each read asks Java again; the value is not kept on the managed side.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getUrl2Md5.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the getUrl2Str callback delegate, created the first time the runtime asks for it.
		/// </summary>
		static Delegate cb_getUrl2Str;
#pragma warning disable 0169
		static Delegate GetGetUrl2StrHandler ()
		{
			if (cb_getUrl2Str == null)
				cb_getUrl2Str = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUrl2Str);
			return cb_getUrl2Str;
		}

		/// <summary>
		/// Bridges Java's getUrl2Str to the managed Url2Str property, which may be overridden.
		/// </summary>
		static IntPtr n_GetUrl2Str (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).Url2Str);
		}
#pragma warning restore 0169

		public virtual unsafe string Url2Str {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getUrl2Str' and count(parameter)=0]"
			[Register ("getUrl2Str", "()Ljava/lang/String;", "GetGetUrl2StrHandler")]
			get {
				// The local reference returned by Java is released once the string has been
				// copied.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getUrl2Str.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the getUrlMd5 callback delegate for managed overrides of UrlMd5.
		/// </summary>
		static Delegate cb_getUrlMd5;
#pragma warning disable 0169
		static Delegate GetGetUrlMd5Handler ()
		{
			if (cb_getUrlMd5 == null)
				cb_getUrlMd5 = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUrlMd5);
			return cb_getUrlMd5;
		}

		/// <summary>
		/// Converts the managed UrlMd5 value into a Java string to return across JNI.
		/// </summary>
		static IntPtr n_GetUrlMd5 (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).UrlMd5);
		}
#pragma warning restore 0169

		public virtual unsafe string UrlMd5 {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getUrlMd5' and count(parameter)=0]"
			[Register ("getUrlMd5", "()Ljava/lang/String;", "GetGetUrlMd5Handler")]
			get {
				// Virtual dispatch through Java: a Java subclass's getUrlMd5 is honoured.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getUrlMd5.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the getUrlStr callback delegate, the last of the getter callbacks.
		/// </summary>
		static Delegate cb_getUrlStr;
#pragma warning disable 0169
		static Delegate GetGetUrlStrHandler ()
		{
			if (cb_getUrlStr == null)
				cb_getUrlStr = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUrlStr);
			return cb_getUrlStr;
		}

		/// <summary>
		/// Java reaches a managed UrlStr override through this callback.
		/// </summary>
		static IntPtr n_GetUrlStr (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.NewString (Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).UrlStr);
		}
#pragma warning restore 0169

		public virtual unsafe string UrlStr {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='getUrlStr' and count(parameter)=0]"
			[Register ("getUrlStr", "()Ljava/lang/String;", "GetGetUrlStrHandler")]
			get {
				// The string is copied into a managed string and the Java local reference is then
				// freed.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getUrlStr.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Holds the setForceUpgradeFlag callback delegate; the _I suffix matches the single int
		/// parameter in the JNI signature.
		/// </summary>
		static Delegate cb_setForceUpgradeFlag_I;
#pragma warning disable 0169
		static Delegate GetSetForceUpgradeFlag_IHandler ()
		{
			if (cb_setForceUpgradeFlag_I == null)
				cb_setForceUpgradeFlag_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetForceUpgradeFlag_I);
			return cb_setForceUpgradeFlag_I;
		}

		/// <summary>
		/// The int arrives by value, so unlike the string setters it needs no conversion before
		/// calling the virtual setter.
		/// </summary>
		static void n_SetForceUpgradeFlag_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Java.Lang.Object.GetObject<Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer).SetForceUpgradeFlag (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setForceUpgradeFlag' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setForceUpgradeFlag", "(I)V", "GetSetForceUpgradeFlag_IHandler")]
		protected virtual unsafe void SetForceUpgradeFlag (int p0)
		{
			// A single int slot; no reference is created, so there is no finally block.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setForceUpgradeFlag.(I)V", this, __args);
		}

		/// <summary>
		/// Holds the setNewVersion callback delegate for managed overrides of SetNewVersion.
		/// </summary>
		static Delegate cb_setNewVersion_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetNewVersion_Ljava_lang_String_Handler ()
		{
			if (cb_setNewVersion_Ljava_lang_String_ == null)
				cb_setNewVersion_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNewVersion_Ljava_lang_String_);
			return cb_setNewVersion_Ljava_lang_String_;
		}

		/// <summary>
		/// Java calls this when a managed subclass overrides SetNewVersion; the peer is looked up
		/// first, then the argument is converted.
		/// </summary>
		static void n_SetNewVersion_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer copies the text but leaves native_p0 alone, because the caller on the
			// Java side still owns that argument reference.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetNewVersion (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setNewVersion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setNewVersion", "(Ljava/lang/String;)V", "GetSetNewVersion_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetNewVersion (string? p0)
		{
			// Managed to Java direction: a new local reference is created here and released in the
			// finally block below.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// InvokeVirtualVoidMethod lets a Java subclass's setNewVersion take effect.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setNewVersion.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Holds the setNewVersionDesc callback delegate, built once on first request.
		/// </summary>
		static Delegate cb_setNewVersionDesc_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetNewVersionDesc_Ljava_lang_String_Handler ()
		{
			if (cb_setNewVersionDesc_Ljava_lang_String_ == null)
				cb_setNewVersionDesc_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNewVersionDesc_Ljava_lang_String_);
			return cb_setNewVersionDesc_Ljava_lang_String_;
		}

		/// <summary>
		/// Bridges a Java setNewVersionDesc call to the managed override without taking ownership
		/// of either incoming reference.
		/// </summary>
		static void n_SetNewVersionDesc_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetNewVersionDesc (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setNewVersionDesc' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setNewVersionDesc", "(Ljava/lang/String;)V", "GetSetNewVersionDesc_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetNewVersionDesc (string? p0)
		{
			// The local reference made here lasts only for the call and is freed in finally.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setNewVersionDesc.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Holds the setUrl2Md5 callback delegate for managed overrides of SetUrl2Md5.
		/// </summary>
		static Delegate cb_setUrl2Md5_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetUrl2Md5_Ljava_lang_String_Handler ()
		{
			if (cb_setUrl2Md5_Ljava_lang_String_ == null)
				cb_setUrl2Md5_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUrl2Md5_Ljava_lang_String_);
			return cb_setUrl2Md5_Ljava_lang_String_;
		}

		/// <summary>
		/// The incoming Java string is copied into a managed string before the virtual SetUrl2Md5
		/// runs.
		/// </summary>
		static void n_SetUrl2Md5_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetUrl2Md5 (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setUrl2Md5' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setUrl2Md5", "(Ljava/lang/String;)V", "GetSetUrl2Md5_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetUrl2Md5 (string? p0)
		{
			// Converted for the single String parameter and released in finally, even if Java
			// throws.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setUrl2Md5.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Holds the setUrl2Str callback delegate, created on first use.
		/// </summary>
		static Delegate cb_setUrl2Str_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetUrl2Str_Ljava_lang_String_Handler ()
		{
			if (cb_setUrl2Str_Ljava_lang_String_ == null)
				cb_setUrl2Str_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUrl2Str_Ljava_lang_String_);
			return cb_setUrl2Str_Ljava_lang_String_;
		}

		/// <summary>
		/// Routes Java's setUrl2Str to the managed virtual SetUrl2Str, reading the argument without
		/// owning it.
		/// </summary>
		static void n_SetUrl2Str_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetUrl2Str (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setUrl2Str' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setUrl2Str", "(Ljava/lang/String;)V", "GetSetUrl2Str_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetUrl2Str (string? p0)
		{
			// The reference exists only for the duration of the Java call.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setUrl2Str.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Holds the setUrlMd5 callback delegate for managed overrides of SetUrlMd5.
		/// </summary>
		static Delegate cb_setUrlMd5_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetUrlMd5_Ljava_lang_String_Handler ()
		{
			if (cb_setUrlMd5_Ljava_lang_String_ == null)
				cb_setUrlMd5_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUrlMd5_Ljava_lang_String_);
			return cb_setUrlMd5_Ljava_lang_String_;
		}

		/// <summary>
		/// The peer is resolved before the argument is converted, then the managed setter is
		/// called.
		/// </summary>
		static void n_SetUrlMd5_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetUrlMd5 (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setUrlMd5' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setUrlMd5", "(Ljava/lang/String;)V", "GetSetUrlMd5_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetUrlMd5 (string? p0)
		{
			// The new local reference is freed in finally whether or not the call succeeds.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setUrlMd5.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Holds the setUrlStr callback delegate, the last setter callback.
		/// </summary>
		static Delegate cb_setUrlStr_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetUrlStr_Ljava_lang_String_Handler ()
		{
			if (cb_setUrlStr_Ljava_lang_String_ == null)
				cb_setUrlStr_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUrlStr_Ljava_lang_String_);
			return cb_setUrlStr_Ljava_lang_String_;
		}

		/// <summary>
		/// Bridges Java's setUrlStr to the managed SetUrlStr override.
		/// </summary>
		static void n_SetUrlStr_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Rcs.Upgrade.UpgradeInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetUrlStr (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.rcs.upgrade']/class[@name='UpgradeInfo']/method[@name='setUrlStr' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setUrlStr", "(Ljava/lang/String;)V", "GetSetUrlStr_Ljava_lang_String_Handler")]
		protected virtual unsafe void SetUrlStr (string? p0)
		{
			// As in the other setters, this reference is created for one call and deleted right
			// after it.
			var native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setUrlStr.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	}
}
