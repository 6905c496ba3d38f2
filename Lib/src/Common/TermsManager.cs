/*
 * Tracks, per language, which terms-and-conditions version is stored on disk and which one the
 * user accepted; all of these are kept under configuration keys. CheckUpdatedTermsAndConditions
 * compares the SDK's latest version with the disk version for the current language. When they
 * differ, or provisioning is pending, it fetches new text through the DMS service and writes it,
 * then may prompt. The prompt shows a dialog that leads to the terms screen when the accepted and
 * disk versions differ, and it sets MustAcceptTermsAndConditions until AcceptTermsAndConditions
 * copies the disk version into the accepted slot and into the service's TCVersion. Declining
 * clears every accepted version, logs out and returns to the login screen. Subclasses supply the
 * reads and writes to disk.
 */
using Lib.Common.Contracts;
using Lib.Common.Provisioning;
using System;
using System.Threading;

namespace Lib.Common
{
    public abstract class TermsManager : ITermsManager
    {
        private IConfigurationManager configurationManager;
        private IAppDirector appDirector;
        private INavigator navigator;
        private ITalbetorService talbetorService;
        private IGalvorioSDK galvorioSDK;
        private IDMSService dmsService;
        private ITMSLoginService loginService;
        private ITranslationService translator;

        /// <summary>
        /// Every service is resolved at construction, so each one must already be registered in the
        /// container when a subclass is built.
        /// </summary>
        public TermsManager()
        {
            configurationManager = IoC.Current.Resolve<IConfigurationManager>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            dmsService = IoC.Current.Resolve<IDMSService>();
            navigator = IoC.Current.Resolve<INavigator>();
            loginService = IoC.Current.Resolve<ITMSLoginService>();
            translator = IoC.Current.Resolve<ITranslationService>();
        }

        /// <summary>
        /// Receives the language code from ITalbetorService.Language, which is normally "en", "nl"
        /// or "fr".
        /// </summary>
        protected abstract string ReadTermsFromDisk(string language);

        /// <summary>
        /// Returning false leaves the disk version unchanged, so the next check sees a mismatch
        /// again and fetches the terms once more.
        /// </summary>
        protected abstract bool WriteTermsToDisk(string terms, string language);

        public string GetTermsAndConditions()
        {
            return ReadTermsFromDisk(talbetorService.Language);
        }

        /// <summary>
        /// Only AcceptTermsAndConditions clears this flag; declining leaves it as it was.
        /// </summary>
        public bool MustAcceptTermsAndConditions { get; private set; }

        public void AcceptTermsAndConditions()
        {
            Logger.Writeline("Terms and conditions accepted");

            MustAcceptTermsAndConditions = false;

            // Only the current language's accepted slot is updated. For any other language the
            // flag is still cleared, but no version is recorded.
            switch (talbetorService.Language)
            {
                case "nl":
                    {
                        TermsVersionAcceptedNL = TermsVersionDiskNL;
                        talbetorService.TCVersion = TermsVersionDiskNL;
                        break;
                    }
                case "fr":
                    {
                        TermsVersionAcceptedFR = TermsVersionDiskFR;
                        talbetorService.TCVersion = TermsVersionDiskFR;
                        break;
                    }
                case "en":
                    {
                        TermsVersionAcceptedEN = TermsVersionDiskEN;
                        talbetorService.TCVersion = TermsVersionDiskEN;
                        break;
                    }
            }
        }

        public void CheckUpdatedTermsAndConditions(bool popupIfNew, Action callback)
        {
            // While the upgrade screen is showing or an upgrade is required, the method returns
            // without doing anything, and callback is not invoked either.
            if (!talbetorService.ShowingUpgradeScreen && !talbetorService.MustUpgrade)
            {
                Logger.Writeline("Checking for updated terms and conditions");

                //Let the SDK check for which version is at now current...
                string latestVersion = this.galvorioSDK.GetTermsAndConditionsVersion();
                // For example, the SDK reports "v3" while the disk holds "v2": the terms are
                // fetched and, if writing succeeds, the disk becomes "v3". The accepted version is
                // still "v2", so the prompt step then shows the dialog.
                Logger.Writeline("Current SDK version: " + latestVersion);

                string diskVersion = GetCurrentTermsAndConditionsVersion();
                Logger.Writeline("Current app version: " + diskVersion);

                // When the versions match but NeedsProvisioning is true, the terms are fetched
                // again anyway.
                if (diskVersion != latestVersion || talbetorService.NeedsProvisioning) //Provisioning invalidates language + terms
                {
                    //Request the updated terms and conditions to the TMS.
                    dmsService.UpdateTermsAndConditions(talbetorService.ImsAccount, talbetorService.ImsPassword, talbetorService.Language, (terms) =>
                    {
                        //Check if we've received terms.
                        if (terms != null)
                        {
                            Logger.Writeline("Writing new terms to disk");

                            //Write new terms to disk.
                            if (WriteTermsToDisk(terms, talbetorService.Language))
                            {
                                Logger.Writeline("Writing new terms succeeded");

                                //Update the current disk version.
                                SetCurrentTermsAndConditionsVersion(latestVersion);
                            }
                            else
                            {
                                Logger.Writeline("Writing new terms failed");
                            }
                        }

                        // Reached whether or not terms arrived and whether or not writing
                        // succeeded. After a failed write the disk version stays old, and the
                        // prompt compares against that older version.
                        if (popupIfNew)
                        {
                            //If a pop-up has to be shown, make this in case the version diverges.
                            Thread.Sleep(2000);
                            // In this branch the 2 s wait runs on whatever thread the DMS service
                            // invokes the lambda on. ShowTermsIfNotAcceptedLatest may wait another
                            // 2 s, so callback can be delayed about 4 s.
                            ShowTermsIfNotAcceptedLatest();
                        }

                        if(callback != null)
                        {
                            callback.Invoke();
                        }
                    });
                }
                else
                {
                    if (popupIfNew)
                    {
                        // Queued so the caller is not blocked. In this branch callback below
                        // therefore runs before the prompt appears, unlike in the branch that
                        // fetches new terms.
                        ThreadPool.QueueUserWorkItem(e =>
                        {
                            //If a pop-up has to be shown, make this in case the version diverges.
                            Thread.Sleep(2000);
                            ShowTermsIfNotAcceptedLatest();
                        });
                    }
                    
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly: it returns early while a prompt is outstanding, and it shows
        /// nothing when the accepted and disk versions match.
        /// </summary>
        private void ShowTermsIfNotAcceptedLatest()
        {
            //Do nothing if we're already displaying the terms and conditions.
            if (!MustAcceptTermsAndConditions)
            {
                string acceptedVersion = GetAcceptedTermsAndConditionsVersion();
                string diskVersion = GetCurrentTermsAndConditionsVersion();

                // The stored fix flag is used up once, only when its language equals the current
                // one. For example, accepted "v2", disk "v3" and a fix flag for "nl" while
                // Language is "nl": the flag is cleared, and disk and accepted both become the
                // SDK's version, so no dialog follows.
                if(acceptedVersion != diskVersion && TermsAndConditionsFix == true && TermsAndConditionsFixLanguage == talbetorService.Language)
                {
                    TermsAndConditionsFix = false;

                    FixAcceptedVersionToTMSVersion();
                }

                // Both versions are read again because the fix step above may have changed them.
                Logger.Writeline("Last accepted version: " + GetAcceptedTermsAndConditionsVersion() + ", current version: " + GetCurrentTermsAndConditionsVersion());

                if (GetAcceptedTermsAndConditionsVersion() != GetCurrentTermsAndConditionsVersion())
                {
                    //Add a timeout before showing the terms and conditions. 
                    Thread.Sleep(2000);

                    //Ask the user to accept the updated terms and conditions.
                    Logger.Writeline("Displaying terms and conditions");
                    // Checked and set under a lock before the dialog is shown, so a parallel check
                    // that passed the first test does not queue a second prompt.
                    lock (this)
                    {
                        if (MustAcceptTermsAndConditions) return;
                        MustAcceptTermsAndConditions = true;
                    }

                    // The dialog text comes from translation keys. Pressing the button opens the
                    // terms screen, and MustAcceptTermsAndConditions stays true until the terms
                    // are accepted.
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_termsandconditionsupdated_title"), this.translator.GetString("backend_termsandconditionsupdated_text"), this.translator.GetString("btn_ok"), () =>
                    {
                        ShowTermsAndConditionsScreen();
                    });
                }
            }
        }

        private void ShowTermsAndConditionsScreen()
        {
            navigator.ShowUpdatedTermsAndConditionsScreen();
        }

        private string GetAcceptedTermsAndConditionsVersion()
        {
            switch (talbetorService.Language)
            {
                case "nl":
                    return TermsVersionAcceptedNL;
                case "fr":
                    return TermsVersionAcceptedFR;
                case "en":
                    return TermsVersionAcceptedEN;
                // For any other language this returns "NONE" while
                // GetCurrentTermsAndConditionsVersion returns null, so the two never compare equal
                // and the prompt condition holds.
                default:
                    return "NONE";
            }
        }

        private string GetCurrentTermsAndConditionsVersion()
        {
            switch (talbetorService.Language)
            {
                case "nl":
                    return TermsVersionDiskNL;
                case "fr":
                    return TermsVersionDiskFR;
                case "en":
                    return TermsVersionDiskEN;
                default:
                    return null;
            }
        }

        private void SetCurrentTermsAndConditionsVersion(string version)
        {
            // For a language outside "nl", "fr" and "en", nothing is stored.
            switch (talbetorService.Language)
            {
                case "nl":
                    TermsVersionDiskNL = version;
                    break;
                case "fr":
                    TermsVersionDiskFR = version;
                    break;
                case "en":
                    TermsVersionDiskEN = version;
                    break;
            }
        }

        public void DeclineTermsAndConditions()
        {
            Logger.Writeline("Terms and conditions declined");

            //Reset the status of the terms and conditions.
            appDirector = IoC.Current.Resolve<IAppDirector>();
            navigator = IoC.Current.Resolve<INavigator>();

            // All three languages are cleared, so the next check prompts whichever language is
            // active.
            this.TermsVersionAcceptedEN = "";
            this.TermsVersionAcceptedFR = "";
            this.TermsVersionAcceptedNL = "";

            // The default stayLoggedOut of true sets NeedsProvisioning and stops the login service
            // from reconnecting.
            loginService.Logout();
            navigator.ShowSSOLoginScreen();
        }

        /// <summary>
        /// Writes the same version into all three language slots, whatever the current language.
        /// </summary>
        public void SetDiskVersion(string version)
        {
            TermsVersionDiskEN = version;
            TermsVersionDiskFR = version;
            TermsVersionDiskNL = version;
        }

        public void SetAcceptedVersion(string v)
        {
            TermsVersionAcceptedEN = v;
            TermsVersionAcceptedFR = v;
            TermsVersionAcceptedNL = v;
            // Unlike SetDiskVersion, this also stores the version as the service's TCVersion.
            talbetorService.TCVersion = v;
        }

        public void FixAcceptedVersionToTMSVersion ()
        {
            // The disk slot of the current language takes the SDK's version without any new text
            // being fetched, so the stored text can be older than the version now recorded as
            // accepted.
            var version = galvorioSDK.GetTermsAndConditionsVersion();
            SetCurrentTermsAndConditionsVersion(version);
            AcceptTermsAndConditions();
        }


        //-- Properties that aren't of general interest but rather for convenience. --//
        private string TermsVersionDiskNL
        {
          get
            {
                // Each language has its own pair of disk and accepted keys, so changing the device
                // language compares a different pair of versions.
                return configurationManager.GetString("termsVersionDiskNL");
            }
          set
            {
                configurationManager.SetString("termsVersionDiskNL", value);
            }
        }

        private string TermsVersionDiskFR
        {
            get
            {
                return configurationManager.GetString("termsVersionDiskFR");
            }
            set
            {
                configurationManager.SetString("termsVersionDiskFR", value);
            }
        }

        private string TermsVersionDiskEN
        {
            get
            {
                return configurationManager.GetString("termsVersionDiskEN");
            }
            set
            {
                configurationManager.SetString("termsVersionDiskEN", value);
            }
        }

        private string TermsVersionAcceptedNL
        {
            get
            {
                return configurationManager.GetString("termsVersionAcceptedNL");
            }
            set
            {
                configurationManager.SetString("termsVersionAcceptedNL", value);
            }
        }

        private string TermsVersionAcceptedFR
        {
            get
            {
                return configurationManager.GetString("termsVersionAcceptedFR");
            }
            set
            {
                configurationManager.SetString("termsVersionAcceptedFR", value);
            }
        }

        private string TermsVersionAcceptedEN
        {
            get
            {
                return configurationManager.GetString("termsVersionAcceptedEN");
            }
            set
            {
                configurationManager.SetString("termsVersionAcceptedEN", value);
            }
        }

        public bool TermsAndConditionsFix
        {
            get
            {
                // A persisted one-shot flag. ShowTermsIfNotAcceptedLatest clears it after using
                // it, and only when TermsAndConditionsFixLanguage equals the current Language
                // exactly.
                return configurationManager.GetBool("termsAndConditionsFix");
            }
            set
            {
                configurationManager.SetBool("termsAndConditionsFix", value);
            }
        }

        public string TermsAndConditionsFixLanguage
        {
            get
            {
                return configurationManager.GetString("termsAndConditionsFixLanguage");
            }
            set
            {
                configurationManager.SetString("termsAndConditionsFixLanguage", value);
            }
        }
    }
}
