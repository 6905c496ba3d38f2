/*
 * Contract for the DMS HTTP requests. Every method is void and hands its outcome to a callback
 * receiving DMSHTTPResponse<T>, with T specific to that request, so callers must continue inside
 * the callback. Requests identify the caller either by device id and session id or by imsAccount
 * and imsPassword.
 */
using Lib.Common.Calling;
using Lib.Common.DMS;
using System;

namespace Lib.Common.Contracts
{
    public interface IDMSHTTPService
    {
        /// <summary>
        /// appVersion, brand, model and osVersion describe the device and recur in UnlinkDevice and
        /// BindFixedNumber.
        /// </summary>
        void GetVoipServiceInfo(string VOIPDeviceId, string sessionId, string appVersion,
            string brand, string model, string osVersion,
            Action<DMSHTTPResponse<VoipServiceInfoResponse>> callback);

        void GetTCFile(string language, string imsAccount, string imsPassword,
            Action<DMSHTTPResponse<DMSResponse>> callback);

        void GetSpecialNumberList(string imsAccount, string imsPassword,
            Action<DMSHTTPResponse<SpecialNumberListResponse>> callback);

        /// <summary>
        /// Needs only the device and session ids, whereas UnlinkDevice also sends the device
        /// description, tcVersion and a VOIPOrderInput.
        /// </summary>
        void CheckUnlinkDeviceStatus(string VOIPDeviceId, string sessionId, Action<DMSHTTPResponse<DMSResponse>> callback);

        void UnlinkDevice(string VOIPDeviceId, string sessionId, string appVersion,
            string brand, string model, string osVersion,
            string tcVersion, VOIPOrderInput voipOrderInput,
            Action<DMSHTTPResponse<DMSResponse>> callback);

        void BindFixedNumber(string VOIPDeviceId, string sessionId,
            string appVersion, string brand,
            string model, string osVersion,
            string tcVersion, string MSISDN,
            string smsCode, string phoneNumberId,
            string language, VOIPOrderInput voipOrderInput,
            Action<DMSHTTPResponse<BindFixedNumberResponse>> callback);

        void ReportQoSInformation(string VOIPDeviceId, string imsAccount, string imsPassword,
            string appVersion, string brand, string model,
            string osVersion, string tcVersion,
            string MSISDN, string phoneNumberId,
            CallQoSInformation callQoSInformation, Action<DMSHTTPResponse<DMSResponse>> callback);

        void CheckDeviceStatus(string VOIPDeviceId, string imsAccount, string imsPassword,
            string tcVersion, string appVersion,
            Action<DMSHTTPResponse<CheckDeviceStatusResponse>> callback);

        /// <summary>
        /// Authenticates with authPassword instead of a session id or IMS credentials.
        /// </summary>
        void CheckRegisterStatus(string VOIPDeviceId, string authPassword,
            string MSISDN, string phoneNumberId,
            Action<DMSHTTPResponse<CheckRegisterStatusResponse>> callback);

        void SendSMSCode(string VOIPDeviceId, string sessionId,
            string MSISDN, string phoneNumberId,
            Action<DMSHTTPResponse<DMSResponse>> callback);
    }
}
