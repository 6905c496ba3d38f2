/*
 * Holds app, device and account values shared across the app: session and device IDs, app and OS
 * versions, language, phone numbers, IMS credentials, provisioning and first-run flags, help,
 * password and privacy URLs, and upgrade state. PrivatePassphrasePart and PrivateIV are
 * write-only, so callers can set them but never read them back through this interface.
 */
namespace Lib.Common
{
    public interface ITalbetorService
    {
        string SessionId { get; set; }

        string AppVersion { get; }

		string LastRunAppVersion { get; set; }

        string Brand { get; }

        string Model { get; }
        string DeviceTypeName { get; }

        string OsVersion { get; }

        string DeviceId { get; set; }

        string Language { get; }

        string TCVersion { get; set; }

        string PhoneNumber { get; set; }

        string MSISDN { get; set; }
        string FixedPhoneNumber { get; set; }
        string ImsAccount { get; set; }
        string ImsPassword { get; set; }

        bool NeedsProvisioning { get; set; }
        string AlnotiaUsername { get; set; }

        bool IsFirstRun { get; }

        string URLHelp { get; }

        string URLForgotPassword { get; }

        string URLPrivacy { get; }

        #region Custom Hockeyapp extras

        string PrivatePassphrasePart { set; }

        string PrivateIV { set; }

        #endregion
        bool MustUpgrade { get; set; }
        string UpgradeUrl { get; set; }
        bool ShowingUpgradeScreen { get; set; }
        bool HasShownUpgradePrompt { get; set; }
    }
}
