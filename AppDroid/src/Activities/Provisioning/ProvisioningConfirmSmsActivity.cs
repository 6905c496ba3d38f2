/*
 * Asks for the code sent by SMS to the phone number the provisioning service holds, and passes it
 * to VerifySMSCode. Each text change judges validity by length alone and enables or disables the
 * confirm button. The red error look is applied only when the field loses focus, through
 * ValidateCodeIndicators, so a code that is still being typed is not flagged. Verification success
 * closes the activity; failure disables confirm and marks the field with red text and the error
 * image. Resend asks the service for a new SMS, and cancel returns to the SSO login screen and
 * closes this one.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Widgets;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;

namespace App.Droid.Activities.Provisioning
{
    /// <summary>
    /// Rotation and screen-size changes are declared as handled, so they do not recreate the
    /// activity, and the entered code and validity flag stay in place.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ProvisioningConfirmSmsActivity : BaseActivity
    {
        #region Fields

        private Button cancelButton;
        private CustomEditText codeEditView;
        private Button confirmButton;
        private TextView confirmNumberTextView;
        private Button resendButton;

        private IProvisioningService provisioningService;
        private INavigator navigator;

        private string inputtedSmsCode;

        private ImageView errorOnCodeEditView;

        /// <summary>
        /// Set only by OnCodeTextChanged, and read on focus loss to choose which indicator to show.
        /// </summary>
        private bool validCode;

        #endregion
        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.provisioningService = IoC.Current.Resolve<IProvisioningService>();
            this.navigator = IoC.Current.Resolve<INavigator>();
            this.inputtedSmsCode = string.Empty;

            this.SetContentView(Resource.Layout.ProvisioningConfirmSMS);
            this.SetupActionBarLogo();

            // SetupView must run first, because SetupActionButtons attaches handlers to the
            // buttons that SetupView looks up.
            this.SetupView();
            this.SetupActionButtons();
        }

        private void SetupActionButtons()
        {
            this.resendButton.PaintFlags = PaintFlags.UnderlineText;
            this.resendButton.Click += (a, c) =>
            {
                provisioningService.ResendSMSCode();
            };
            this.cancelButton.Click += (a, c) =>
            {
                this.navigator.GoBackToSSOLoginScreen();
                this.Finish();
            };
            this.confirmButton.Click += (a, c) =>
            {
                // Sends the field text as it is at click time; the result comes back through
                // SuccessSms or FailedSms.
                this.provisioningService.VerifySMSCode(this.codeEditView.Text, SuccessSms, FailedSms);
            };
        }

        private void SuccessSms()
        {
            this.Finish();
        }

        private void FailedSms()
        {
            // After a failure the button stays disabled until a later text change reaches four
            // characters, which also restores the normal colour and hides the error image.
            this.confirmButton.DisableButton();
            this.codeEditView.SetTextColor(Color.Red);
            this.errorOnCodeEditView.Visibility = ViewStates.Visible;
        }

        private void SetupView()
        {
            this.confirmNumberTextView = base.FindViewById<TextView>(Resource.Id.ProvisioningConfirmSMSConfirmNumberLabel);
            // The resource string is a format string, and its placeholder receives the service's
            // PhoneNumber.
            this.confirmNumberTextView.Text = string.Format(GetString(Resource.String.provisioning_confirm_sms_mobilenumber_explanation),
                                                            provisioningService.PhoneNumber);

            this.errorOnCodeEditView = base.FindViewById<ImageView>(Resource.Id.ProvisioningConfirmSMSErrorImageView);
            // Invisible rather than Gone, so the image keeps its layout space while hidden.
            this.errorOnCodeEditView.Visibility = ViewStates.Invisible;

            this.codeEditView = base.FindViewById<CustomEditText>(Resource.Id.ProvisioningConfirmSMSEditView);
            this.codeEditView.TextChanged += this.OnCodeTextChanged;

            this.codeEditView.FocusChange += this.OnCodeFocusChange;

            this.codeEditView.EditorAction += this.CodeEditView_EditorAction;

            this.confirmButton = base.FindViewById<Button>(Resource.Id.ProvisioningConfirmButton);
            this.confirmButton.DisableButton();
            this.cancelButton = base.FindViewById<Button>(Resource.Id.provisioning_confirm_sms_cancel);
            this.resendButton = base.FindViewById<Button>(Resource.Id.ProvisioningConfirmSMSResend);
        }

        private void CodeEditView_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // ImeNull covers the Enter key on a hardware keyboard, alongside the soft keyboard's
            // Done and Next. Clearing focus also fires OnCodeFocusChange, which shows the validity
            // indicators.
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done ||
                e.ActionId == Android.Views.InputMethods.ImeAction.Next ||
                e.ActionId == Android.Views.InputMethods.ImeAction.ImeNull)
            {
                this.codeEditView.ClearFocus();
                DismissImeKeyboard(this.codeEditView);
            }
        }

        private void OnCodeFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Only losing focus validates; gaining focus leaves any indicator already shown as it
            // is.
            if (!e.HasFocus)
            {
                ValidateCodeIndicators();

                var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(this.codeEditView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }

        private void ValidateCodeIndicators()
        {
            if (this.validCode)
            {
                ShowValidCodeInputIndicator();
            }
            else
            {
                ShowInvalidCodeInputIndicator();
            }
        }

        private void OnCodeTextChanged(object sender, TextChangedEventArgs e)
        {
            var length = this.codeEditView.Text.Length;

            // Example: "123" has length 3 and is invalid, while "1234" or any longer text counts
            // as valid, with no check on which characters it holds.
            if (length < 4)
            {
                this.validCode = false;
                this.confirmButton.DisableButton();
            }
            else
            {
                this.validCode = true;
                // A valid code clears the red look at once, whereas an invalid one is flagged only
                // later, on focus loss.
                this.ShowValidCodeInputIndicator();
                this.confirmButton.EnableButton(this);
            }

            this.inputtedSmsCode = this.codeEditView.Text;
        }

        private void ShowValidCodeInputIndicator()
        {
            this.errorOnCodeEditView.Visibility = ViewStates.Invisible;
            this.codeEditView.SetTextColor(Resources.GetColor(Resource.Color.darkgray));
        }

        private void ShowInvalidCodeInputIndicator()
        {
            this.codeEditView.SetTextColor(Android.Graphics.Color.Red);
            // Shows the generic not-valid message on the field together with the icon built by
            // CreateErrorIcon.
            this.codeEditView.SetError(GetString(Resource.String.generic_input_not_valid), this.CreateErrorIcon());
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Hides the keyboard; clearing focus then fires OnCodeFocusChange, which shows the
            // indicator for the current validity.
            DismissImeKeyboard();
            this.codeEditView.ClearFocus();
            return base.OnTouchEvent(e);
        }

        private void DismissImeKeyboard(View v = null)
        {
            // With no argument the focused view is used; when nothing has focus there is no window
            // token, so the method returns.
            var view = v ?? this.CurrentFocus;
            if (view == null)
            {
                return;
            }
            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Activity.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        #endregion
    }
}
