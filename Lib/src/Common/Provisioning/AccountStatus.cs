/*
 * Two account states; ACTIVE is 0 and so the default value.
 */
namespace Lib.Common.Provisioning
{
    public enum AccountStatus
    {
        ACTIVE, SUSPENDED
    }
}
