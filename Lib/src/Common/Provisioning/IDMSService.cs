/*
 * Operations on land lines, devices, phone numbers, terms and call quality reports, phrased in
 * domain objects rather than raw credentials. Every method is void and reports through a callback,
 * typed as a dedicated response class or a plain String or Boolean.
 */
using Lib.Common.Calling;
using System;

namespace Lib.Common.Provisioning
{
    public interface IDMSService
    {
        void FetchFixedLandLines(Action<FixedLandLinesResponse> callback);
        void UnlinkDevice(Device device, FixedLandLine landLine, Action<DMSProvisioningResponse> callback);
        void RequestSmsCode(string phoneNumber, FixedLandLine selectedLandLine, Action<DMSProvisioningResponse> callback);
        void LinkDevice(string phoneNumber, string smsCode, FixedLandLine selectedLandLine, Action<LinkDeviceResponse> callback);
        void CheckDeviceStatus(Action<DeviceStatusResponse> callback);
        void UpdateSpecialNumberList(Action<SpecialNumberResponse> callback);
        void UpdateTermsAndConditions(string imsAccount, string imsPassword, string language, Action<String> callback);
        /// <summary>
        /// Unlike most methods here, the result is a bare Boolean rather than a response object.
        /// </summary>
        void SendCallQoSInformation(CallQoSInformation report, Action<Boolean> callback);
    }
}
