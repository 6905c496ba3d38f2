// Stand-in for the VoIP SDK's com.galvorio.rcs.tls.DefaultTlsHelper: the TLS helper handed to SysApi.LoadTls.
namespace Com.Galvorio.Rcs.Tls
{
    public class DefaultTlsHelper : global::Java.Lang.Object
    {
    }
}
