// Stand-in for the VoIP SDK's com.galvorio.rcs.system.SysApi: the SDK's settings and the values of the operator's
// DM (device management) server, which the stand-in takes from the data file's "sdk.dmConfig" (node path -> value).
using GalvorioStub;

namespace Com.Galvorio.Rcs.System
{
    public static class SysApi
    {
        public static void SetDMVersion(string version)
        {
            Sdk.DMVersion = version;
        }

        public static void LoadTls(Tls.DefaultTlsHelper helper)
        {
            Sdk.Tls = helper;
        }

        public static void LoadStg(Stg.NatStgHelper helper)
        {
            Sdk.Stg = helper;
        }

        public static void SetAppOnForeGround(bool foreground)
        {
            Sdk.Foreground = foreground;
        }

        /// <summary>The DM node's value, "" for a node the DM server does not hold.</summary>
        public static string GetDMConfig(string node)
        {
            return Sdk.Field(node, "dmConfig") ?? "";
        }
    }
}
