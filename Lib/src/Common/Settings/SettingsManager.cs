/*
 * Implements the shared part of the user settings. It stores two boolean preferences through
 * IConfigurationManager, takes a write-only customer-service URL, and reads the phone number and
 * version text from ITalbetorService. Platform subclasses supply the network checks. Log upload
 * goes through IGalvorioSDK, which reports back through HandleLogStatus to show a dialog.
 */
using Lib.Common.Contracts;
using Lib.Common.Enums;

namespace Lib.Common.Settings
{
    public abstract class SettingsManager: ISettingsManager
    {
        private IConfigurationManager configuration;
        private IGalvorioSDK galvorioSDK;
        private ITalbetorService talbetorService;

        public SettingsManager()
        {
            configuration = IoC.Current.Resolve<IConfigurationManager>();
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
        }

        public abstract bool CheckInternet();

        public abstract bool HasWifi();

        public abstract NetworkQuality CheckWifiQuality();

        public string PhoneNumber
        {
            // Read through on every access, so it reflects the service's current MSISDN.
            get { return talbetorService.MSISDN; }
        }

        public bool DisplayMyNumber
        {
            get { return configuration.GetBool(Constants.DisplayMyNumber); }
            set
            {
                // The SDK is told first and the choice is persisted second, so if the SDK call
                // throws, the stored value stays unchanged.
                galvorioSDK.DisplayMyPhonenumber(value);
                configuration.SetBool(Constants.DisplayMyNumber, value);
            }
        }

        public bool EvaluateCallQuality
        {
            get { return configuration.GetBool(Constants.EvaluateCallQuality); }
            set { configuration.SetBool(Constants.EvaluateCallQuality, value); }
        }

        public string AlnotiaCustomerServiceURL
        {
            // Write-only: this class stores the value but never reads it back.
            set { configuration.SetString(Constants.AlnotiaCustomerServiceURL, value); }
        }

        public string AppVersionNumber
        {
            get
            {
                // An AppVersion of "1.2.0" gives "V 1.2.0".
                return "V " + talbetorService.AppVersion;
            }
        }

        public void UploadLogs()
        {
            var galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            // The status callback is registered before the upload starts, so an early result is
            // not missed.
            galvorioSDK.RegisterLogStatusCallback(HandleLogStatus);
            galvorioSDK.UploadLogs();
        }

      
        private void HandleLogStatus(LogStatus status)
        {
            var navigator = IoC.Current.Resolve<INavigator>();
            // Any other status shows no dialog. The texts are fixed English strings, unlike the
            // translated ones in UpgradeService.
            switch (status)
            {
                case LogStatus.SUCCESS:
                    navigator.ShowSingleButtonDialog("Log upload", "Log upload succeeded", "Ok", null);
                    break;
                case LogStatus.FAILED:
                    navigator.ShowSingleButtonDialog("Log upload", "Log upload failed", "Ok", null);
                    break;
                case LogStatus.TIMEOUT:
                    navigator.ShowSingleButtonDialog("Log upload", "Log upload timeout", "Ok", null);
                    break;
                case LogStatus.UNKNOWN:
                    navigator.ShowSingleButtonDialog("Log upload", "Unknown log status result code", "Ok", null);
                    break;
            }
        }
    }
}
