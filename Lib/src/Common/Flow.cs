/*
 * Names two flows, NORMAL and PROVISIONING, valued 0 and 1.
 */
namespace Lib.Common
{
    public enum Flow
    {
        NORMAL,
        PROVISIONING
    }
}
