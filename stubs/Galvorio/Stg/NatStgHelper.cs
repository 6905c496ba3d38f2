// Stand-in for the VoIP SDK's com.galvorio.rcs.stg.NatStgHelper: the NAT traversal helper handed to SysApi.LoadStg.
namespace Com.Galvorio.Rcs.Stg
{
    public class NatStgHelper : global::Java.Lang.Object
    {
    }
}
