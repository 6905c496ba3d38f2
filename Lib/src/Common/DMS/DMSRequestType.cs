/*
 * Each member carries a DMSRequest attribute whose MethodName gives that request's method string,
 * while the enum's own numeric value comes implicitly from declaration order.
 */
namespace Lib.Common.DMS
{
    public enum DMSRequestType
    {
        [DMSRequest(MethodName = "voipServiceInfo")]
        VoipServiceInfo,

        [DMSRequest(MethodName = "sendSMSCode")]
        SendSmsCode,

        [DMSRequest(MethodName = "bindfixedNumber")]
        BindFixedNumber,

        [DMSRequest(MethodName = "checkRegisterStatus")]
        CheckRegisterStatus,

        [DMSRequest(MethodName = "checkDeviceStatus")]
        CheckDeviceStatus,

        [DMSRequest(MethodName = "reportQoSInformation")]
        ReportQoSInformation,

        [DMSRequest(MethodName = "unlinkDevice")]
        UnlinkDevice,

        [DMSRequest(MethodName = "checkUnlinkDeviceStatus")]
        CheckUnlinkDeviceStatus,

        /// <summary>
        /// Uses a dotted method name, unlike the single-word names of the others.
        /// </summary>
        [DMSRequest(MethodName = "tc.file")]
        GetTCFile,

        [DMSRequest(MethodName = "getSpecialNumberList")]
        GetSpecialNumberList,
    }
}
