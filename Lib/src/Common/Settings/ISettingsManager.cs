using System;

namespace Lib.Common.Settings
{
    /// <summary>
    /// App settings; AlnotiaCustomerServiceURL can only be set, not read back.
    /// </summary>
    public interface ISettingsManager
    {
        String PhoneNumber { get; }
        Boolean DisplayMyNumber { get; set; }
        Boolean EvaluateCallQuality { get; set; }
        string AlnotiaCustomerServiceURL { set; }
        string AppVersionNumber { get; }
        Boolean CheckInternet();
        Boolean HasWifi();
        void UploadLogs();
    }
}
