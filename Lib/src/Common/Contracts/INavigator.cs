/*
 * Navigation contract for the login, linking, unlinking, terms and main app screens, plus dialogs,
 * busy indicators and URL opening. Every member is void, so callers get nothing back except
 * through dialog actions.
 */
using System;

namespace Lib.Common.Contracts
{
    public interface INavigator
    {
        void ShowSSOLoginScreen();
        void ShowEnterPhoneNumberScreen();
        void ShowMainApp();
        void ShowLandLineSelectScreen();
        void ShowLinkingNotPossibleScreen();
        void ShowLinkingUnsuccessfulScreen();
        void ShowUnlinkScreen();
        void ShowUnlinkSuccessfulScreen(bool finishAll = true);
        void ShowLinkConfirmedScreen();
        void ShowSMSCodeScreen();
        void GoBackToSSOLoginScreen();

        /// <summary>
        /// Both actions default to null, so either button may be shown with nothing attached to it.
        /// </summary>
        void ShowTwoButtonDialog(string titleText, string message, string positiveButtonText, string negativeButtonText, Action positiveAction = null, Action negativeAction = null);
        void ShowSingleButtonDialog(string titleText, string message, string buttonText, Action action = null);

        //Terms And Conditions Screens
        void ShowTermsAndConditionsScreen();
        void ShowConditionsOfUseScreen();
        void ShowUpdatedTermsAndConditionsScreen();

        //Registration Screen
        void ShowRegistrationCompleteScreen();

        //Busy
        void ShowBusyScreen();
        /// <summary>
        /// No token ties a hide to its show, so each ShowBusyScreen needs a matching HideBusyScreen
        /// from the caller.
        /// </summary>
        void HideBusyScreen();

        //Busy Popup
        void ShowBusyPopup(string message);
        void HideBusyPopup();

        //Settings
        void ShowSettingsLoginScreen();

        void DismissDialog();
        void OpenUrl(string url);

        void ShowForcedUpdateScreen();
    }
}
