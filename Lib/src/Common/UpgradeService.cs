/*
 * Asks IGalvorioSDK to check for a newer app version and reacts to the result. Subclasses hook up
 * result delivery in RegisterReceivers and pass results to the protected HandleUpgradeResult. A
 * forced upgrade sets MustUpgrade and shows the forced-update screen. An optional upgrade shows a
 * translated two-button prompt, guarded by HasShownUpgradePrompt, whose action opens the stored
 * upgrade URL.
 */
using Lib.Common.Settings;
using Lib.Common.Helpers;
using Lib.Common.Contracts;

namespace Lib.Common
{
    public abstract class UpgradeService: IUpgradeService
    {
        private IGalvorioSDK galvorioSDK;
        private INavigator navigator;
        private ITalbetorService talbetorService;
        private ITranslationService translator;

        public UpgradeService()
        {
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            navigator = IoC.Current.Resolve<INavigator>();
            translator = IoC.Current.Resolve<ITranslationService>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            // Called from the base constructor, so it runs before the subclass constructor body;
            // fields the subclass sets there are still unset at this point.
            RegisterReceivers();

        }

        protected abstract void RegisterReceivers();

        public void CheckUpgradeStatus()
        {
            // Skips the request while a check is in flight or the upgrade screen is showing, so
            // checks do not overlap.
            if (!galvorioSDK.IsCheckingUpgrade && !talbetorService.ShowingUpgradeScreen)
            {
                Logger.Writeline("Checking upgrade status");
                galvorioSDK.CheckUpgrade();
            }
        }

        protected void HandleUpgradeResult(UpgradeResult result)
        {
            Logger.Writeline("Received upgrade result: newversion: " + result.NewVersionAvailable + ", force: " + result.ForceUpgrade + ", url: " + result.UpgradeUrl);
            if (result.NewVersionAvailable)
            {
                // Stored before branching, so both the forced screen and the prompt action use the
                // latest URL.
                talbetorService.UpgradeUrl = result.UpgradeUrl;
                if (result.ForceUpgrade)
                {
                    talbetorService.MustUpgrade = true;
                    if (!talbetorService.ShowingUpgradeScreen)
                    {
                        navigator.ShowForcedUpdateScreen();
                    }
                }
                else
                {
                    // The flag is set before the dialog opens, so a later result while it is set
                    // adds no second prompt.
                    if (!talbetorService.HasShownUpgradePrompt)
                    {
                        talbetorService.HasShownUpgradePrompt = true;
                        navigator.ShowTwoButtonDialog(
                            translator.GetString("title_update"),
                            translator.GetString("popup_update"),
                            translator.GetString("btn_ok"),
                            translator.GetString("btn_cancel"),
                            () =>
                        {
                            // Reads UpgradeUrl when the action runs, not when the dialog was
                            // built.
                            navigator.OpenUrl(talbetorService.UpgradeUrl);
                        }
                        );
                    }
                }
            }

        }
    }
}
