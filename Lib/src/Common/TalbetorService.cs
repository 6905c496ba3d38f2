/*
 * Base for the platform service that holds account and device state. Most properties read or write
 * a named key through the configuration manager on every access, so they persist wherever that
 * manager stores them. Platform subclasses supply the device data (app version, brand, model, OS
 * version and language), from which DeviceTypeName, Language and the help, password and privacy
 * links are derived. The IMS account and password are kept encrypted with an IV and a passphrase
 * that are themselves stored in configuration, so PrivateIV and PrivatePassphrasePart must be set
 * before those credentials are written or read. Country and HasShownUpgradePrompt live only in
 * memory.
 */
using Lib.Common.Helpers;
using Lib.Common.Settings;
using System.Collections.Generic;

namespace Lib.Common
{
    public abstract class TalbetorService : ITalbetorService
    {
        /// <summary>
        /// Lower-case codes that Language matches against. Both the list and defaultLanguage are
        /// protected, so a subclass can change them after the base constructor has run.
        /// </summary>
        protected List<string> allowedLanguages;
        protected string defaultLanguage;
        private IConfigurationManager configurationManager;

        public TalbetorService()
        {
            // Resolved once, here, so the container must already hold an IConfigurationManager
            // when any subclass is constructed.
            configurationManager = IoC.Current.Resolve<IConfigurationManager>();
            allowedLanguages = new List<string>() { "en", "nl", "fr" };
            defaultLanguage = "en";
        }

        /// <summary>
        /// Set to true by the login service on an explicit logout. While it is true the login
        /// service schedules no reconnects, and TermsManager fetches the terms again even when the
        /// versions match.
        /// </summary>
        public bool NeedsProvisioning
        {
            get
            {
                return configurationManager.GetBool("needsProvisioning");
            }
            set
            {
                configurationManager.SetBool("needsProvisioning", value);
            }
        }

        public bool AddedHandoverContact
        {
            get
            {
                return configurationManager.GetBool("addedHandoverContact");
            }
            set
            {
                configurationManager.SetBool("addedHandoverContact", value);
            }
        }

        public string DeviceId
        {
            get
            {
                return configurationManager.GetString("deviceId");
            }
            set
            {
                configurationManager.SetString("deviceId", value);
            }
        }

        public string Country { get; set; }

        public string SessionId
        {
            get
            {
                return configurationManager.GetString("sessionId");
            }
            set
            {
                configurationManager.SetString("sessionId", value);
            }
        }

        /// <summary>
        /// For a brand "B" and a model "M" this gives "B || M".
        /// </summary>
        public string DeviceTypeName
        {
            get
            {
                return this.Brand + " || " + this.Model;
            }
        }

        /// <summary>
        /// The device language is lower-cased and checked against allowedLanguages. "NL" returns
        /// "nl", while "de" or "nl-be" fall back to defaultLanguage, "en". GetDeviceLanguage must
        /// not return null, because ToLower is called on its result.
        /// </summary>
        public string Language
        {
            get
            {
                string device = GetDeviceLanguage().ToLower();

                if (allowedLanguages.Contains(device))
                {
                    return device;
                }
                else
                {
                    return defaultLanguage;
                }
            }
        }

        public string TCVersion
        {
            get
            {
                return configurationManager.GetString("tcVersion");
            }
            set
            {
                configurationManager.SetString("tcVersion", value);
            }
        }

        public string MSISDN
        {
            get
            {
                return configurationManager.GetString("MSISDN");
            }
            set
            {
                configurationManager.SetString("MSISDN", value);
            }
        }

        public string PhoneNumber
        {
            get
            {
                return configurationManager.GetString("phoneNumber");
            }
            set
            {
                configurationManager.SetString("phoneNumber", value);
            }
        }

        public string ImsAccount
        {
            get
            {
                // Decrypted on every read and encrypted on every write. A stored value only
                // decrypts back to the same text with the IV and passphrase used to store it, so
                // change those only together with rewriting both credentials.
                return EncryptionHelper.DecryptString(configurationManager.GetString("imsAccount"), PrivateIV, PrivatePassphrase);
            }
            set
            {
                configurationManager.SetString("imsAccount", EncryptionHelper.EncryptString(value, PrivateIV, PrivatePassphrase));
            }
        }

        public string ImsPassword
        {
            get
            {
                return EncryptionHelper.DecryptString(configurationManager.GetString("imsPassword"), PrivateIV, PrivatePassphrase);
            }
            set
            {
                configurationManager.SetString("imsPassword", EncryptionHelper.EncryptString(value, PrivateIV, PrivatePassphrase));
            }
        }

        public string AlnotiaUsername
        {
            get
            {
                return configurationManager.GetString("alnotiaUsername");
            }
            set
            {
                configurationManager.SetString("alnotiaUsername", value);
            }
        }
        
        /// <summary>
        /// True while lastRunAppVersion is null or empty; it becomes false once LastRunAppVersion
        /// is set to a non-empty value.
        /// </summary>
        public bool IsFirstRun
        {
            get
            {
                return string.IsNullOrEmpty(LastRunAppVersion);
            }
        }

        public string LastRunAppVersion
        {
            get
            {
                return configurationManager.GetString("lastRunAppVersion");
            }
            set
            {
                configurationManager.SetString("lastRunAppVersion", value);
            }
        }

        public string URLHelp
        {
            get
            {
                // "nl" and the default share the Dutch link. Language by itself only yields "en",
                // "nl" or "fr", but a language that a subclass adds to allowedLanguages would get
                // the Dutch link, while Language's own fallback is English. URLForgotPassword and
                // URLPrivacy follow the same rule.
                switch (this.Language)
                {
                    case "fr":
                        return Constants.HelpURLFR;
                    case "en":
                        return Constants.HelpURLEN;
                    case "nl":
                    default:
                        return Constants.HelpURLNL;
                }
            }
        }

        public string URLForgotPassword
        {
            get
            {
                switch (this.Language)
                {
                    case "fr":
                        return Constants.ForgotPasswordURLFR;
                    case "en":
                        return Constants.ForgotPasswordURLEN;
                    case "nl":
                    default:
                        return Constants.ForgotPasswordURLNL;
                }
            }
        }

        public string URLPrivacy
        {
            get
            {
                switch (this.Language)
                {
                    case "fr":
                        return Constants.PrivacyURLFR;
                    case "en":
                        return Constants.PrivacyURLEN;
                    case "nl":
                    default:
                        return Constants.PrivacyURLNL;
                }
            }
        }

        public string FixedPhoneNumber
        {
            get
            {
                return configurationManager.GetString("fixedPhoneNumber");
            }
            set
            {
                configurationManager.SetString("fixedPhoneNumber", value);
            }
        }

        public string PrivatePassphrasePart
        {
            get
            {
                return configurationManager.GetString("privatePassphrasePart");
            }
            set
            {
                configurationManager.SetString("privatePassphrasePart", value);
            }
        }

        public string PrivatePassphrase
        {
            get
            {
                // Built on each read from the stored part followed by a constant, so changing
                // PrivatePassphrasePart changes the key used for ImsAccount and ImsPassword.
                return PrivatePassphrasePart + Constants.LocalAESKeyString;
            }
        }

        public string PrivateIV
        {
            get
            {
                return configurationManager.GetString("privateIV");
            }
            set
            {
                configurationManager.SetString("privateIV", value);
            }
        }

        public bool MustUpgrade
        {
            get
            {
                return configurationManager.GetBool("mustUpgrade");
            }
            set
            {
                configurationManager.SetBool("mustUpgrade", value);
            }
        }

        public string UpgradeUrl
        {
            get
            {
                return configurationManager.GetString("upgradeUrl");
            }
            set
            {
                configurationManager.SetString("upgradeUrl", value);
            }
        }

        /// <summary>
        /// Persisted. TermsManager skips its terms check entirely while this flag or MustUpgrade is
        /// true.
        /// </summary>
        public bool ShowingUpgradeScreen
        {
            get
            {
                return configurationManager.GetBool("showingUpgradeScreen");
            }
            set
            {
                configurationManager.SetBool("showingUpgradeScreen", value);
            }
        }

        /// <summary>
        /// Not persisted, unlike the upgrade flags above, so it is false again in each new process.
        /// </summary>
        public bool HasShownUpgradePrompt { get; set; }

        public abstract string AppVersion { get; }
        public abstract string Brand { get; }
        public abstract string Model { get; }
        public abstract string OsVersion { get; }

        /// <summary>
        /// Called on every read of Language, and also of the URL properties through Language.
        /// </summary>
        protected abstract string GetDeviceLanguage();
    }
}
