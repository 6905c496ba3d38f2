/*
 * Drives device provisioning as a chain of asynchronous callbacks: SSO login or an OAuth token,
 * then phone number confirmation, a fixed land line fetch from the DMS service, choosing a line,
 * and requesting and verifying an SMS code to link the device, ending with terms and conditions.
 * Each SSO or DMS call gets a private handler that checks the response status and error code and
 * moves the navigator to the next screen or an error dialog. Session id, phone number, MSISDN,
 * device id and IMS credentials live on the talbetor service, while the chosen line, the fetched
 * list and pending callbacks live in this object's fields. A settings path reuses the land line
 * fetch so an already provisioned user can pick a line and unlink devices. Init must run before
 * FinishProvisioning, because only Init resolves the app director.
 */
using Lib.Common.Contracts;
using Lib.Common.Helpers;
using Lib.Common.Login;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lib.Common.Provisioning
{
    public class ProvisioningService: IProvisioningService
    {
        private ISSOLoginService ssoLoginService;
        private IDMSService dmsService;
        private INavigator navigator;
        private ITranslationService translator;
        private ITalbetorService talbetorService;
        /// <summary>
        /// Resolved only in Init, not in the constructor, so it stays null until Init runs.
        /// </summary>
        private IAppDirector appDirector;
        private ITermsManager termsManager;
        private ITMSLoginService loginService;
        private IConnectionManager connectionManager;

        /// <summary>
        /// Set by the SSO entry points. The success callback runs only when the user confirms the
        /// phone number. The fail callback runs on any login error or when that confirmation is
        /// cancelled.
        /// </summary>
        private Action loginSuccessCallback;
        private Action loginFailCallback;
        /// <summary>
        /// Chosen by the entry point and run by SSOLoginCallback on success:
        /// ShowConfirmPhoneNumberDialog for InitialSSOLogin, SettingsLoginSuccesful for
        /// SettingsSSOLogin.
        /// </summary>
        private Action successfulLoginAction;
        /// <summary>
        /// Callbacks from VerifySMSCode. The fail callback is the action of the wrong-code retry
        /// dialog; both are cleared once a link succeeds.
        /// </summary>
        private Action smsFailCallback;
        private Action smsSuccessCallback;
        /// <summary>
        /// Run by RefreshFixedLandLinesHandler after a successful refresh.
        /// </summary>
        private Action refreshLandlinesSuccessCallback;
        private SSOLoginResponse loginResponse;
        /// <summary>
        /// The list from the latest successful land line fetch, on either path; null until the
        /// first one.
        /// </summary>
        private List<FixedLandLine> fixedLandLines;
        /// <summary>
        /// Set only when LinkDevice succeeds; AcceptTermsAndConditions checks it before marking
        /// provisioning done.
        /// </summary>
        private LinkDeviceResponse linkDeviceResponse;
        /// <summary>
        /// True while a LinkDevice request is outstanding, so VerifySMSCode ignores repeated
        /// submissions until the reply arrives.
        /// </summary>
        private bool waitingForLinkResponse;

        /// <summary>
        /// Wrong codes allowed before the user is sent back to SSO login. With 3, the first and
        /// second WRONG_CODE show the retry dialog and the third shows the too-many dialog.
        /// </summary>
        private int maxAttempts = 3;
        private int currentAttempts;
        /// <summary>
        /// Successful SMS resends since ConfirmLinkConfirmed. ResendSMSCode sends while this is at
        /// most 4, so five resends can succeed and the sixth request shows the limit dialog
        /// instead.
        /// </summary>
        private int smsRequests;

        /// <summary>
        /// Stored on the talbetor service rather than in a field, so it is shared with everything
        /// else reading that service. The setter is private and is used only by the two phone
        /// number entry points.
        /// </summary>
        public string PhoneNumber
        {
            get => talbetorService.PhoneNumber;
            private set => talbetorService.PhoneNumber = value;
        }

        /// <summary>
        /// Null until a line is picked. Both phone number entry points and SettingsSSOLogin reset
        /// it to null.
        /// </summary>
        public FixedLandLine SelectedLandLine { get; private set; }

        /// <summary>
        /// The device last passed to UnlinkDevice, recorded before the user confirms.
        /// UnlinkCallback removes this instance from the selected line's device list.
        /// </summary>
        public Device UnlinkedDevice { get; private set; }

        public bool NeedsProvisioning => talbetorService.NeedsProvisioning;
        public bool IsLandLineSelected => this.SelectedLandLine != null;

        /// <summary>
        /// Resolves its collaborators from IoC. When provisioning is still needed, the stored
        /// session id is emptied so that a new login or token has to supply it.
        /// </summary>
        public ProvisioningService()
        {
            this.ssoLoginService = IoC.Current.Resolve<ISSOLoginService>();
            this.navigator = IoC.Current.Resolve<INavigator>();
            this.translator = IoC.Current.Resolve<ITranslationService>();
            this.dmsService = IoC.Current.Resolve<IDMSService>();
            this.talbetorService = IoC.Current.Resolve<ITalbetorService>();
            this.termsManager = IoC.Current.Resolve<ITermsManager>();
            this.loginService = IoC.Current.Resolve<ITMSLoginService>();
            this.connectionManager = IoC.Current.Resolve<IConnectionManager>();

            if (this.NeedsProvisioning)
            {
                this.talbetorService.SessionId = "";
            }
            this.currentAttempts = 0;
        }

        /// <summary>
        /// Must run before FinishProvisioning, which is the only user of the app director.
        /// </summary>
        public void Init()
        {
            this.appDirector = IoC.Current.Resolve<IAppDirector>();
        }

        /// <summary>
        /// Starts first-time provisioning. It records the phone number and the MSISDN derived from
        /// it, creates fresh device identifiers, drops any earlier land line choice, and logs in
        /// over SSO. On success, SSOLoginCallback shows the phone number confirmation.
        /// </summary>
        public void InitialSSOLogin(string username, string password, string phoneNumber, Action successCallback = null, Action failCallback = null)
        {
            this.loginSuccessCallback = successCallback;
            this.loginFailCallback = failCallback;

            this.PhoneNumber = phoneNumber;
            this.SelectedLandLine = null;
            this.GenerateNewDeviceId();
            // MSISDN is what later device matching and every SMS and link request use, so it must
            // be recomputed whenever the phone number changes.
            this.talbetorService.MSISDN = PhoneNumberHelper.PhoneNumberToMSISDN(this.PhoneNumber);
            // Must be set before Login, because SSOLoginCallback invokes it unconditionally on
            // success.
            this.successfulLoginAction = this.ShowConfirmPhoneNumberDialog;

            this.navigator.ShowBusyPopup(this.translator.GetString("backend_busy_logging_in"));
            this.talbetorService.AlnotiaUsername = username;
            this.ssoLoginService.Login(username, password, this.SSOLoginCallback);
        }

        /// <summary>
        /// Shared by both SSO entry points. Success stores the session id and runs the
        /// successfulLoginAction the entry point chose; error statuses show a dialog and call the
        /// fail callback. A status outside the four cases only hides the busy popup.
        /// </summary>
        void SSOLoginCallback(SSOLoginResponse response)
        {
            this.loginResponse = response;
            this.navigator.HideBusyPopup();

            switch (response.Status)
            {
                case SSOLoginResponseStatus.SUCCESSFUL:
                    {
                        // The session id must be stored before the success action runs, because
                        // that action goes on to DMS requests.
                        this.talbetorService.SessionId = response.SessionID;
                        this.successfulLoginAction();
                        break;
                    }
                case SSOLoginResponseStatus.INCORRECT_CREDENTIALS:
                    {
                        // The response's error code is passed into the message text as a
                        // formatting argument.
                        this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginfailed"), this.translator.GetString("backend_incorrect_login", response.ErrorCode.ToString()), this.translator.GetString("backend_ok"));
                        this.loginFailCallback?.Invoke();
                        break;
                    }
                case SSOLoginResponseStatus.TIMEOUT:
                    {
                        // TIMEOUT and GENERIC_ERROR are handled alike. Without internet the dialog
                        // says so; otherwise it shows the generic error with the response's error
                        // code.
                        if (this.connectionManager.HasInternetConnection)
                        {
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginfailed"), this.translator.GetString("backend_generic_error", response.ErrorCode.ToString()), this.translator.GetString("backend_close"));
                        }
                        else
                        {
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginfailed"),
                                                                  this.translator.GetString("backend_nointernetconnection"),
                                                                  this.translator.GetString("backend_close"));
                        }
                        this.loginFailCallback?.Invoke();
                        break;
                    }
                case SSOLoginResponseStatus.GENERIC_ERROR:
                    {
                        if (this.connectionManager.HasInternetConnection)
                        {
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginfailed"), this.translator.GetString("backend_generic_error", response.ErrorCode.ToString()), this.translator.GetString("backend_close"));
                        }
                        else
                        {
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginfailed"),
                                                                  this.translator.GetString("backend_nointernetconnection"),
                                                                  this.translator.GetString("backend_close"));
                        }
                        this.loginFailCallback?.Invoke();
                        break;
                    }
            }
        }

        /// <summary>
        /// Login for an already provisioned user from settings. The phone number and device
        /// identifiers stay unchanged, and success leads to SettingsLoginSuccesful, which fetches
        /// land lines for unlinking.
        /// </summary>
        public void SettingsSSOLogin(string username, string password, Action successCallback = null, Action failCallback = null)
        {
            this.loginSuccessCallback = successCallback;
            this.loginFailCallback = failCallback;

            this.SelectedLandLine = null;

            this.successfulLoginAction = this.SettingsLoginSuccesful;

            this.navigator.ShowBusyPopup(this.translator.GetString("backend_busy_logging_in"));
            this.talbetorService.AlnotiaUsername = username;
            this.ssoLoginService.Login(username, password, this.SSOLoginCallback);
        }

        /// <summary>
        /// Alternative to SSO login: the token's Salt becomes the session id. A device that still
        /// needs provisioning then goes to phone number entry; otherwise it goes straight to the
        /// settings land line fetch.
        /// </summary>
        public void HandleAuthToken(OAuthToken token)
        {
            this.talbetorService.SessionId = token.Salt;
            if (this.talbetorService.NeedsProvisioning)
            {
                this.navigator.ShowEnterPhoneNumberScreen();
            }
            else
            {
                this.SettingsLoginSuccesful();
            }
        }

        void SettingsLoginSuccesful()
        {
            // The busy screen stays until SettingsFixedLandLinesHandler hides it, either directly
            // or when an error dialog is dismissed.
            this.navigator.ShowBusyScreen();

            this.dmsService.FetchFixedLandLines(this.SettingsFixedLandLinesHandler);
        }

        /// <summary>
        /// Settings-path handler. Exactly one line is selected automatically and goes to the unlink
        /// screen; any other count, including zero, shows the selection screen. Every error code
        /// returns to the settings login, with the busy screen hidden only after the dialog is
        /// dismissed.
        /// </summary>
        void SettingsFixedLandLinesHandler(FixedLandLinesResponse response)
        {
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.fixedLandLines = response.FixedLandLines;

                if (this.fixedLandLines.Count == 1)
                {
                    this.SelectedLandLine = this.fixedLandLines[0];
                    this.navigator.ShowUnlinkScreen();
                }
                else
                {
                    this.navigator.ShowLandLineSelectScreen();
                }
                this.navigator.HideBusyScreen();
            }
            else
            {
                // Error codes are compared as exact strings; any code other than these two gets
                // the generic request-failed text.
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSettingsLoginScreen();
                        this.navigator.HideBusyScreen();
                    });
                    return;
                }
                if (response.ErrorCode == "UNEXPECTED_ERROR")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_wrong"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSettingsLoginScreen();
                        this.navigator.HideBusyScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.navigator.ShowSettingsLoginScreen();
                    this.navigator.HideBusyScreen();
                });
            }
        }

        /// <summary>
        /// Confirming continues to the land line fetch; cancelling reports failure through
        /// loginFailCallback.
        /// </summary>
        void ShowConfirmPhoneNumberDialog()
        {
            this.navigator.ShowTwoButtonDialog(this.translator.GetString("backend_confirm", this.PhoneNumber),
                                               this.translator.GetString("backend_numberconfirmation"),
                                               this.translator.GetString("backend_ok"),
                                               this.translator.GetString("backend_cancel"),
                                               this.ConfirmPhoneNumber,
                                               this.CancelConfirmPhoneNumber);
        }

        private void ConfirmPhoneNumber()
        {
            // Success is reported before the fetch starts, so callers hear of it even if the fetch
            // later fails.
            this.loginSuccessCallback?.Invoke();
            this.FetchFixedLandLines();
        }

        private void CancelConfirmPhoneNumber()
        {
            this.loginFailCallback?.Invoke();
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, or null before any successful fetch.
        /// </summary>
        public List<FixedLandLine> GetFixedLandLines()
        {
            return this.fixedLandLines;
        }

        void FetchFixedLandLines()
        {
            this.navigator.ShowBusyScreen();

            this.dmsService.FetchFixedLandLines(this.FixedLandLinesHandler);
        }

        /// <summary>
        /// Provisioning-path handler that routes by the number of lines. None means linking failed,
        /// one is selected directly, and several with no free slot means linking is impossible.
        /// Otherwise a line already holding this device's MSISDN is picked, falling back to the
        /// selection screen.
        /// </summary>
        void FixedLandLinesHandler(FixedLandLinesResponse response)
        {
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.fixedLandLines = response.FixedLandLines;

                if (this.fixedLandLines.Count == 0)
                {
                    this.navigator.ShowLinkingUnsuccessfulScreen();
                }
                else if (this.fixedLandLines.Count == 1)
                {
                    this.SelectLandLine(this.fixedLandLines[0]);
                }
                else if (this.fixedLandLines.Where(o => o.AvailableSlots > 0).Count() == 0)
                {
                    this.navigator.ShowLinkingNotPossibleScreen();
                }
                else
                {
                    // A line is chosen automatically when one of its devices has the MSISDN
                    // computed from the entered phone number. The early return skips the
                    // HideBusyScreen at the end, so it is called here instead.
                    foreach (FixedLandLine landline in this.fixedLandLines)
                    {
                        foreach (Device device in landline.Devices)
                        {
                            if (device.PhoneNumber == this.talbetorService.MSISDN)
                            {
                                this.SelectLandLine(landline);
                                this.navigator.HideBusyScreen();
                                return;
                            }
                        }
                    }

                    this.navigator.ShowLandLineSelectScreen();
                }
                this.navigator.HideBusyScreen();
            }
            else
            {
                // Every failure sends the user back to SSO login, and the busy screen is hidden
                // only when the dialog is dismissed.
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.ShowSSOLoginHideBusyScreen();
                    });
                    return;
                }
                if (response.ErrorCode == "UNEXPECTED_ERROR")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_register"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.ShowSSOLoginHideBusyScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.ShowSSOLoginHideBusyScreen();
                });
            }
        }

        void ShowSSOLoginHideBusyScreen()
        {
            this.navigator.ShowSSOLoginScreen();
            this.navigator.HideBusyScreen();
        }

        /// <summary>
        /// Without a selected line, the user has to pick one before any devices can be listed.
        /// </summary>
        public void GoToUnlinkDevicesScreen()
        {
            if (this.SelectedLandLine == null)
            {
                this.navigator.ShowLandLineSelectScreen();
            }
            else
            {
                this.navigator.ShowUnlinkScreen();
            }
        }

        /// <summary>
        /// Records the line and routes by provisioning state and free slots; landLine must not be
        /// null, because its number is logged first. Example while provisioning: picking a full
        /// line A while line B has 2 free slots gives the not-possible screen. If several lines are
        /// all full, the unlink screen opens so a device can be freed. A single full line gives the
        /// not-possible screen.
        /// </summary>
        public void SelectLandLine(FixedLandLine landLine)
        {
            Logger.Writeline($"Selecting landline: {landLine.Number}");
            this.SelectedLandLine = landLine;

            if (this.NeedsProvisioning)
            {
                if (this.SelectedLandLine.AvailableSlots == 0)
                {
                    if (this.fixedLandLines.Count > 1)
                    {
                        if (this.fixedLandLines.Where(o => o.AvailableSlots > 0).Count() == 0)
                        {
                            this.navigator.ShowUnlinkScreen();
                            return;
                        }
                    }

                    this.navigator.ShowLinkingNotPossibleScreen();
                }
                else
                {
                    this.navigator.ShowLinkConfirmedScreen();
                }
            }
            else
            {
                this.navigator.ShowUnlinkScreen();
            }
        }

        /// <summary>
        /// Asks DMS to send an SMS code for this MSISDN and line, and shows the code screen without
        /// waiting for the reply. The resend counter restarts at zero.
        /// </summary>
        public void ConfirmLinkConfirmed()
        {
            this.dmsService.RequestSmsCode(this.talbetorService.MSISDN, this.SelectedLandLine, this.HandleSendSMSRequest);
            this.navigator.ShowSMSCodeScreen();
            this.smsRequests = 0;
        }

        /// <summary>
        /// Only failures need handling, since the code screen is already shown. Either failure
        /// returns to SSO login.
        /// </summary>
        private void HandleSendSMSRequest(DMSProvisioningResponse response)
        {
            if (response.Status != Lib.Common.Enums.ResponseStatus.OK)
            {
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginerror_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSSOLoginScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.navigator.ShowSSOLoginScreen();
                });
            }
		}

        /// <summary>
        /// Links the device using the entered code and the selected line. A call made while an
        /// earlier LinkDevice is still pending is dropped, callbacks included.
        /// </summary>
        public void VerifySMSCode(string code, Action successCallback = null, Action failCallback = null)
        {
            if (!this.waitingForLinkResponse)
            {
                this.waitingForLinkResponse = true;
                this.smsFailCallback = failCallback;
                this.smsSuccessCallback = successCallback;
                this.navigator.ShowBusyPopup(this.translator.GetString("backend_verifyingsms"));
                // The fail and success callbacks must be stored before this request, because
                // HandleLinkDeviceCallback reads them.
                this.dmsService.LinkDevice(this.talbetorService.MSISDN, code, this.SelectedLandLine, this.HandleLinkDeviceCallback);
            }
        }

        void HandleLinkDeviceCallback(LinkDeviceResponse response)
        {
            // Cleared first, so a new code can be submitted whatever the outcome.
            this.waitingForLinkResponse = false;
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.smsFailCallback = null;
                this.talbetorService.ImsAccount = response.ImsAccount;
                // The password arrives in a form that DMSHelper.DecryptString turns into the value
                // stored for the SDK login on the next line.
                this.talbetorService.ImsPassword = DMSHelper.DecryptString(response.ImsPassword);

                this.loginService.SDKLogin();

                // The terms check decides when the busy popup hides, when the success callback
                // fires (once, then cleared), and when the terms screen appears.
                this.termsManager.CheckUpdatedTermsAndConditions(false, () =>
                {
                    this.navigator.HideBusyPopup();
                    this.smsSuccessCallback?.Invoke();
                    this.smsSuccessCallback = null;
                    this.navigator.ShowTermsAndConditionsScreen();
                });
                // Kept so that a later AcceptTermsAndConditions knows a link happened in this
                // session.
                this.linkDeviceResponse = response;
            }
            else
            {
                // FAIL is final and needs no error code. Any other non-OK status is broken down by
                // error code below.
                if (response.Status == Lib.Common.Enums.ResponseStatus.FAIL)
                {
                    this.navigator.HideBusyPopup();
                    this.navigator.ShowLinkingUnsuccessfulScreen();
                }
                else
                {
                    this.navigator.HideBusyPopup();

                    switch (response.ErrorCode)
                    {
                        case "WRONG_CODE":
                            // Counts wrong codes across calls. The counter returns to zero only
                            // when the too-many dialog is dismissed.
                            this.currentAttempts++;
                            if (this.currentAttempts >= this.maxAttempts)
                            {
                                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"),
                                                                      this.translator.GetString("error_toomanyinvalid"),
                                                                      this.translator.GetString("backend_ok"), () =>
                                                                      {
                                                                          this.currentAttempts = 0;
                                                                          this.navigator.GoBackToSSOLoginScreen();
                                                                      });
                            }
                            else
                            {
                                // Retry
                                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_verificationfailed"),
                                                                      this.translator.GetString("backend_incorrect_code"),
                                                                      this.translator.GetString("backend_ok"), this.smsFailCallback);
                            }
                            break;

                        // Returns to SSO login directly, without any dialog.
                        case "MAX_DEVICES":
                            this.navigator.GoBackToSSOLoginScreen();
                            break;

                        case "MAX_ATTEMPTS":
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"),
                                                                  this.translator.GetString("error_toomanyinvalid"),
                                                                  this.translator.GetString("backend_ok"),
                                                                  () => { this.navigator.GoBackToSSOLoginScreen(); });
                            break;


                        case "ERROR_CREDENTIALS":
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"),
                                                                  this.translator.GetString("backend_incorrect_credentials"),
                                                                  this.translator.GetString("backend_ok"),
                                                                  () => { this.navigator.GoBackToSSOLoginScreen(); });
                            break;
                        case "ERRVOIP_PENDING_ORDER":
                        case "ERRVOIP_DEVICE_ALREADY_ADDED":
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"),
                                                                 this.translator.GetString("error_register"),
                                                                 this.translator.GetString("backend_ok"),
                                                                 () => { this.navigator.GoBackToSSOLoginScreen(); });
                            break;

                        // TIMEOUT leaves the user on the current screen, since the dialog has no
                        // follow-up action.
                        case "TIMEOUT":
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"),
                                                                  this.translator.GetString("error_activationtimeout"),
                                                                  this.translator.GetString("backend_ok"),
                                                                  null);
                            break;

                        default:
                        // The default label shares this branch, so any code not listed above shows
                        // the generic request-failed text and leaves the user on the current
                        // screen.
                        case "UNEXPECTED ERROR":
                            this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"),
                                                                  this.translator.GetString("error_requestfailed"),
                                                                  this.translator.GetString("backend_ok"),
                                                                  null);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts the terms and records the terms flags together with the current language. Only a
        /// link that succeeded in this session stores the chosen line's number as the fixed number
        /// and marks provisioning done.
        /// </summary>
        public void AcceptTermsAndConditions()
        {
            this.termsManager.AcceptTermsAndConditions();

            this.termsManager.TermsAndConditionsFix = true;
            this.termsManager.TermsAndConditionsFixLanguage = this.talbetorService.Language;


            // The user may already have been added before, but this is something we don't know
            // LinkDeviceResponse is non null when a user is effectively added
            // and not a device was added that had already been linked before
            if (this.linkDeviceResponse != null)
            {
                this.talbetorService.FixedPhoneNumber = this.SelectedLandLine.Number;
                this.talbetorService.NeedsProvisioning = false;
            }

            // The completion screen shows whether or not provisioning was marked done.
            this.navigator.ShowRegistrationCompleteScreen();
        }

        /// <summary>
        /// The counter rises only when a resend succeeds, so failed resends do not use up the
        /// allowance. At the limit, dismissing the dialog returns to SSO login.
        /// </summary>
        public void ResendSMSCode()
        {
            if (this.smsRequests <= 4)
            {
                this.dmsService.RequestSmsCode(this.talbetorService.MSISDN, this.SelectedLandLine, this.HandleReSendSMSRequest);
            }
            else
            {
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_many_request_titel"), this.translator.GetString("backend_many_request_msg"), this.translator.GetString("backend_ok"), this.navigator.GoBackToSSOLoginScreen);
            }
        }

        private void HandleReSendSMSRequest(DMSProvisioningResponse response)
        {
            // A successful resend is counted and confirmed with a dialog. Failures return to SSO
            // login.
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.smsRequests++;
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sms_sent_titel"), this.translator.GetString("backend_sms_sent_msg"), this.translator.GetString("backend_ok"));
            }
            else
            {
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginerror_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSSOLoginScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.navigator.ShowSSOLoginScreen();
                });
            }
        }

        /// <summary>
        /// Null when no line is selected. Otherwise this is the selected line's own list, which
        /// UnlinkCallback edits in place.
        /// </summary>
        public List<Device> GetDevicesList()
        {
            return this.SelectedLandLine?.Devices;
        }

        /// <summary>
        /// Asks for confirmation before unlinking. If the device's id equals the stored device id,
        /// it is this device and gets its own warning text. Cancelling does nothing, but
        /// UnlinkedDevice is still set, so it always names the device offered most recently.
        /// </summary>
        public void UnlinkDevice(Device device)
        {
            if (device.Id == this.talbetorService.DeviceId)
            {
                // Provisioning is only available for new install, so unlinking this device means that we should 
                // inform user that unlinking will force us to close the app
                this.navigator.ShowTwoButtonDialog(this.translator.GetString("popup_unlinkdevice"),
                                                   this.translator.GetString("popup_unlinkdevicetext"),
                                                   this.translator.GetString("backend_ok"),
                                                   this.translator.GetString("backend_cancel"),
                                                   () => { this.SendUnlinkDevice(device); });
            }
            else
            {
                this.navigator.ShowTwoButtonDialog(this.translator.GetString("backend_unlink_app_titel"),
                                              this.translator.GetString("backend_unlink_app_msg", device.DisplayName),
                                              this.translator.GetString("backend_ok"),
                                              this.translator.GetString("backend_cancel"),
                                              () => { this.SendUnlinkDevice(device); });
            }
            this.UnlinkedDevice = device;
        }

        /// <summary>
        /// Success removes the device from the local list, keeping it in step without a new fetch.
        /// The success screen is told whether provisioning is still pending.
        /// </summary>
        private void UnlinkCallback(DMSProvisioningResponse response)
        {
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.SelectedLandLine.Devices.Remove(this.UnlinkedDevice);
                this.navigator.ShowUnlinkSuccessfulScreen(this.NeedsProvisioning);
                this.navigator.HideBusyScreen();
            }
            else
            {
                // A credentials error goes to the login screen matching the current path; all
                // other errors only hide the busy screen after the dialog.
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginerror_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.HideBusyScreen();
                        this.ShowLastLoginScreen();
                    });
                    return;
                }
                if (response.ErrorCode == "UNEXPECTED_ERROR")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_deactivate"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.HideBusyScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.navigator.HideBusyScreen();
                });
            }
        }
        /// <summary>
        /// SSO login while provisioning is still needed, settings login afterwards.
        /// </summary>
        private void ShowLastLoginScreen()
        {
            if (this.NeedsProvisioning)
                this.navigator.ShowSSOLoginScreen();
            else
                this.navigator.ShowSettingsLoginScreen();
        }

        /// <summary>
        /// The busy screen is hidden by UnlinkCallback, either on success or when its error dialog
        /// is dismissed.
        /// </summary>
        private void SendUnlinkDevice(Device device)
        {
            this.navigator.ShowBusyScreen();
            this.dmsService.UnlinkDevice(device, this.SelectedLandLine, this.UnlinkCallback);
        }

        /// <summary>
        /// Declining also unlinks this device from the selected line, using a Device built from the
        /// stored id, type name and MSISDN. The empty callback ignores the result, so no screen
        /// changes here.
        /// </summary>
        public void DeclineTermsAndConditions()
        {
            this.termsManager.DeclineTermsAndConditions();
            this.dmsService.UnlinkDevice(
                new Device
                {
                    Id = this.talbetorService.DeviceId,
                    Name = this.talbetorService.DeviceTypeName,
                    PhoneNumber = this.talbetorService.MSISDN
                }, 
                this.SelectedLandLine, 
                (e) => { }
            );
        }

        /// <summary>
        /// After an unlink, provisioning continues to the link confirmation, while the settings
        /// path returns to the unlink list.
        /// </summary>
        public void CompleteConfirmUnlinkDevice()
        {
            if (this.NeedsProvisioning)
            {
                this.navigator.ShowLinkConfirmedScreen();
            }
            else
            {
                this.navigator.ShowUnlinkScreen();
            }
        }

        /// <summary>
        /// Hands control to the app director in this order; Init must have run first.
        /// </summary>
        public void FinishProvisioning()
        {
            this.appDirector.StartApp();
            this.appDirector.ShowMainScreen();
            this.appDirector.FinishLaunchingApp();
        }

        /// <summary>
        /// Creates a new identity for each phone number entry. The device id is DMSHelper.MD5Hash
        /// of a lower-cased GUID string. The passphrase part and the IV each take the first 16 of
        /// the 32 hex digits left after removing a GUID string's four dashes, upper-cased; a GUID
        /// string has 36 characters, so the Substring always stays within range.
        /// </summary>
        void GenerateNewDeviceId()
        {
            this.talbetorService.DeviceId = DMSHelper.MD5Hash(Guid.NewGuid().ToString().ToLower());
            this.talbetorService.PrivatePassphrasePart = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16).ToUpper();
            this.talbetorService.PrivateIV = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 16).ToUpper();
        }

        public string GetLastUsedSSOUsername()
        {
            // The username recorded by the most recent SSO login call.
            return this.talbetorService.AlnotiaUsername;
        }

        /// <summary>
        /// successCallback is invoked directly after a successful fetch, so it must not be null.
        /// </summary>
        public void RefreshLandlines(Action successCallback)
        {
            this.refreshLandlinesSuccessCallback = successCallback;
            this.navigator.ShowBusyScreen();

            this.dmsService.FetchFixedLandLines(this.RefreshFixedLandLinesHandler);
        }

        /// <summary>
        /// Only a single landline is selected automatically; otherwise the current selection is
        /// kept, as its entry in the new list.
        /// </summary>
        void RefreshFixedLandLinesHandler(FixedLandLinesResponse response)
        {
            if (response.Status == Lib.Common.Enums.ResponseStatus.OK)
            {
                this.fixedLandLines = response.FixedLandLines;
                if (this.fixedLandLines.Count == 1)
                {
                    this.SelectedLandLine = this.fixedLandLines[0];
                }
                else if (this.SelectedLandLine != null)
                {
                    // Example: a selected line numbered N is swapped for the freshly fetched
                    // object numbered N, so its devices are current. If N is no longer listed, the
                    // old object stays selected.
                    this.SelectedLandLine = this.fixedLandLines.Find(l => l.Number == this.SelectedLandLine.Number) ?? this.SelectedLandLine;
                }
                this.navigator.HideBusyScreen();
                this.refreshLandlinesSuccessCallback();
            }
            else
            {
                // Every refresh error returns to the settings login, hiding the busy screen once
                // the dialog is dismissed.
                if (response.ErrorCode == "ERROR_CREDENTIALS")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_error_title"), this.translator.GetString("backend_incorrect_credentials"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSettingsLoginScreen();
                        this.navigator.HideBusyScreen();
                    });
                    return;
                }
                if (response.ErrorCode == "UNEXPECTED_ERROR")
                {
                    this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_loginerror_title"), this.translator.GetString("backend_pleasetryagainlater"), this.translator.GetString("btn_ok"), () =>
                    {
                        this.navigator.ShowSettingsLoginScreen();
                        this.navigator.HideBusyScreen();
                    });
                    return;
                }
                this.navigator.ShowSingleButtonDialog(this.translator.GetString("backend_sorry_title"), this.translator.GetString("error_requestfailed"), this.translator.GetString("btn_ok"), () =>
                {
                    this.navigator.ShowSettingsLoginScreen();
                    this.navigator.HideBusyScreen();
                });
            }
        }

        /// <summary>
        /// Repeats InitialSSOLogin's phone number and device identifier setup, but goes straight to
        /// the confirmation dialog without an SSO login. The login callbacks are not replaced, so
        /// confirming invokes the success callback stored last.
        /// </summary>
        public void ProcessPhoneNumber(string phoneNumber)
        {
            this.PhoneNumber = phoneNumber;
            this.SelectedLandLine = null;

            this.GenerateNewDeviceId();
            this.talbetorService.MSISDN = PhoneNumberHelper.PhoneNumberToMSISDN(this.PhoneNumber);
            this.ShowConfirmPhoneNumberDialog();
        }

        public void CancelRegistration()
        {
            // Only navigates; the stored phone number, MSISDN and land line selection are left as
            // they are.
            this.navigator.ShowSSOLoginScreen();
        }
    }
}
