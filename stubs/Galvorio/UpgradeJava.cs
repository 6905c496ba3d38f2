// Stand-in for the Java side of the VoIP SDK's com.galvorio.rcs.upgrade.UpgradeApi and UpgradeInfo, the classes
// Com binds: their methods are registered with the Android stand-in's JNI routing (JavaSide). The upgrade
// server's answer comes from the data file's "sdk.upgrade": {result: none|optional|forced|timeout, version,
// description, url}; it arrives as com.galvorio.rcs.upgrade.CHECK_RESULT (check_result 0 no new version,
// 1 timeout) or com.galvorio.rcs.upgrade.NEW_VERSION (upgrade_info).
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;
using Java.Interop;

namespace GalvorioStub
{
    /// <summary>The Java object of an UpgradeInfo.</summary>
    class JavaUpgradeInfo
    {
        public string NewVersion;
        public string UrlStr;
        public string UrlMd5;
        public string Url2Str;
        public string Url2Md5;
        public int ForceUpgradeFlag;
        public string NewVersionDesc;
    }

    static class JavaUpgrade
    {
        const string Api = "com/galvorio/rcs/upgrade/UpgradeApi";
        const string Info = "com/galvorio/rcs/upgrade/UpgradeInfo";

        static volatile bool checking;

        [ModuleInitializer]
        internal static void Register()
        {
            JavaSide.Register(Api, "init.(Landroid/content/Context;)V", (self, args) => { Sdk.Context = (Context)args[0] ?? Sdk.Context; });
            JavaSide.Register(Api, "getCheckingStatus.()Z", (self, args) => checking);
            JavaSide.Register(Api, "checkNewVersion.()I", (self, args) => CheckNewVersion());

            JavaSide.Register(Info, "<init>.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;)V",
                (self, args) => new JavaUpgradeInfo
                {
                    NewVersion = (string)args[0],
                    UrlStr = (string)args[1],
                    UrlMd5 = (string)args[2],
                    Url2Str = (string)args[3],
                    Url2Md5 = (string)args[4],
                    ForceUpgradeFlag = (int)args[5],
                    NewVersionDesc = (string)args[6]
                });
            JavaSide.Register(Info, "getNewVersion.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).NewVersion);
            JavaSide.Register(Info, "getNewVersionDesc.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).NewVersionDesc);
            JavaSide.Register(Info, "getUrlStr.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).UrlStr);
            JavaSide.Register(Info, "getUrlMd5.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).UrlMd5);
            JavaSide.Register(Info, "getUrl2Str.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).Url2Str);
            JavaSide.Register(Info, "getUrl2Md5.()Ljava/lang/String;", (self, args) => ((JavaUpgradeInfo)self).Url2Md5);
            JavaSide.Register(Info, "getForceUpgradeFlag.()I", (self, args) => ((JavaUpgradeInfo)self).ForceUpgradeFlag);
        }

        /// <summary>Asks the upgrade server; 0 when the check started, 1 when one is already running.</summary>
        static int CheckNewVersion()
        {
            if (checking)
            {
                return 1;
            }
            checking = true;
            Sdk.Post(Sdk.LoginDelay, () =>
            {
                string result = Sdk.Field("result", "upgrade") ?? "none";
                Intent intent;
                if (result == "optional" || result == "forced")
                {
                    var info = new JavaUpgradeInfo
                    {
                        NewVersion = Sdk.Field("version", "upgrade"),
                        NewVersionDesc = Sdk.Field("description", "upgrade"),
                        UrlStr = Sdk.Field("url", "upgrade"),
                        ForceUpgradeFlag = result == "forced" ? 1 : 0
                    };
                    intent = new Intent("com.galvorio.rcs.upgrade.NEW_VERSION");
                    var peer = Java.Lang.Object.GetObject<Java.Lang.Object>(JavaSide.NewHandle(info, Info), JniHandleOwnership.DoNotTransfer);
                    intent.PutExtra("upgrade_info", (Java.IO.ISerializable)peer);
                }
                else
                {
                    intent = new Intent("com.galvorio.rcs.upgrade.CHECK_RESULT");
                    intent.PutExtra("check_result", result == "timeout" ? 1 : 0);
                }
                Sdk.Broadcast(intent);
                checking = false;
            });
            return 0;
        }
    }
}
