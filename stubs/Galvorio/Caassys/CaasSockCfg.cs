// Stand-in for the VoIP SDK's com.galvorio.rcs.caassys.CaasSockCfg: socket settings (certificate path, TLS mode...),
// kept by key in GalvorioStub.Sdk.SockConfig.
using GalvorioStub;

namespace Com.Galvorio.Rcs.Caassys
{
    public static class CaasSockCfg
    {
        public static void SetUint(int key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(int key, string value)
        {
            lock (Sdk.SockConfig)
            {
                Sdk.SockConfig[key] = value;
            }
        }
    }
}
