/*
 * Provisioning response that adds the account status of a device.
 */
namespace Lib.Common.Provisioning
{
    public class DeviceStatusResponse: DMSProvisioningResponse
    {
        public AccountStatus AccountStatus { get; set; }
    }
}
