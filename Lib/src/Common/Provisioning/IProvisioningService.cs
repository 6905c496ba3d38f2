/*
 * Contract for provisioning steps: SSO login, phone number entry, land line selection, SMS code
 * verification, device unlinking and terms acceptance. The state gathered along the way, such as
 * the phone number, selected land line and unlinked device, is exposed through get-only
 * properties.
 */
using Lib.Common.Helpers;
using System;
using System.Collections.Generic;

namespace Lib.Common.Provisioning
{
    public interface IProvisioningService
    {
        void Init();
        /// <summary>
        /// Both callbacks default to null; InitialSSOLogin also takes the phone number, which
        /// SettingsSSOLogin omits.
        /// </summary>
        void InitialSSOLogin(String username, String password, String phoneNumber, Action successCallback = null, Action failCallback = null);
        void SettingsSSOLogin(String username, String password, Action successCallback = null, Action failCallback = null);
        void ProcessPhoneNumber(string phoneNumber);
        Boolean NeedsProvisioning { get; }
        string PhoneNumber { get; }
        List<FixedLandLine> GetFixedLandLines();
        void SelectLandLine(FixedLandLine landLine);
        FixedLandLine SelectedLandLine { get; }
        Device UnlinkedDevice { get; }
        void ConfirmLinkConfirmed();
        void VerifySMSCode(String code, Action successCallback = null, Action failCallback = null);
        void GoToUnlinkDevicesScreen();
        List<Device> GetDevicesList();
        void UnlinkDevice(Device device);
        void ResendSMSCode();
        void AcceptTermsAndConditions();
        void DeclineTermsAndConditions();
        void CompleteConfirmUnlinkDevice();
        void FinishProvisioning();
        String GetLastUsedSSOUsername();
        /// <summary>
        /// Unlike the login and verification methods, successCallback here is required and there is
        /// no failure callback.
        /// </summary>
        void RefreshLandlines(Action successCallback);
        void HandleAuthToken(OAuthToken token);
    }
}
