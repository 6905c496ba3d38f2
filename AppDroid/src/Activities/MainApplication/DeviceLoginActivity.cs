/*
 * Shows a username-and-password login screen and passes the credentials to the provisioning
 * service's SettingsSSOLogin call. Each field's TextChanged handler sets its own validity flag and
 * then recomputes the login button state, so the button follows the pair of flags rather than
 * reading the texts directly. The service reports back through two callbacks: success closes the
 * activity, and failure empties the password field, which disables the button again through that
 * same TextChanged path. The help and forgot-password links open URLs supplied by the talbetor
 * service in whatever app handles them.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Widgets;
using Lib.Common;
using Lib.Common.Provisioning;
using static Android.Views.View;
using static Android.Widget.TextView;

namespace App.Droid.Activities.MainApplication
{
    [Activity]
    public class DeviceLoginActivity : BaseActivity
    {
        #region Fields

        private Button forgotPasswordButton;
        private CustomEditText passwordEditText;
        private CustomEditText usernameEditText;
        private Button helpButton;
        private Button loginButton;

        /// <summary>
        /// Both start false, so the login button stays disabled until each field has received a
        /// non-empty text through TextChanged.
        /// </summary>
        private bool validPassword;
        private bool validUsername;

        private IProvisioningService provisioningService;
        private ITalbetorService talbetorService;

        #endregion
        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The services are resolved before SetupView, because its click handlers and the
            // username prefill call into them.
            this.provisioningService = IoC.Current.Resolve<IProvisioningService>();
            this.talbetorService = IoC.Current.Resolve<ITalbetorService>();

            this.SetContentView(Resource.Layout.DeviceLogin);
            this.SetupActionBarLogo();

            this.SetupView();
        }

        #endregion
        #region Private Methods

        private void SetupView()
        {
            this.usernameEditText = base.FindViewById<CustomEditText>(Resource.Id.DeviceLoginUsernameEditText);
            this.usernameEditText.TextChanged += (a, c) =>
            {
                ValidateUsernameInput();
            };

            this.passwordEditText = base.FindViewById<CustomEditText>(Resource.Id.DeviceLoginPasswordEditText);
            this.passwordEditText.TextChanged += (sender, e) =>
            {
                ValidatePasswordInput();
            };

            this.forgotPasswordButton = base.FindViewById<Button>(Resource.Id.DeviceLoginFogetPasswordButton);
            this.forgotPasswordButton.PaintFlags = PaintFlags.UnderlineText;
            this.forgotPasswordButton.Click += (a, c) =>
            {
                OpenWebPage(this.talbetorService.URLForgotPassword);
            };

            this.helpButton = base.FindViewById<Button>(Resource.Id.DeviceLoginHelpButton);
            this.helpButton.PaintFlags = PaintFlags.UnderlineText;
            this.helpButton.Click += (a, c) =>
            {
                OpenWebPage(this.talbetorService.URLHelp);
            };

            this.loginButton = base.FindViewById<Button>(Resource.Id.DeviceLoginLoginButton);
            // Disabled up front; only UpdateLoginButtonState enables it, and only once both
            // validity flags are true.
            this.loginButton.DisableButton();
            this.loginButton.Click += (a, c) =>
            {
                // The texts are read at click time, and the service later calls either
                // SuccessfulLogin or FailedLogin.
                this.provisioningService.SettingsSSOLogin(this.usernameEditText.Text, this.passwordEditText.Text, SuccessfulLogin, FailedLogin);
            };

            // Setting the text here fires the TextChanged handler registered above, so a
            // remembered username also sets validUsername to true without any typing.
            if (!string.IsNullOrEmpty(provisioningService.GetLastUsedSSOUsername()))
                this.usernameEditText.Text = provisioningService.GetLastUsedSSOUsername();
        }

        private void FailedLogin()
        {
            ClearInputs();
        }

        private void ClearInputs()
        {
            // Posted to the UI thread so the login failure callback can call it from any thread.
            // Emptying the password fires TextChanged, which sets validPassword to false and
            // disables the login button; the username is kept.
            RunOnUiThread(() =>
            {
                this.passwordEditText.Text = string.Empty;
                this.usernameEditText.ClearFocus();
                this.passwordEditText.ClearFocus();
            });
        }

        private void SuccessfulLogin()
        {
            // Success only closes the activity and passes no result back.
            this.Finish();
        }

        private void ValidatePasswordInput()
        {
            // Only emptiness is checked, so a single space counts as a valid password.
            if (string.IsNullOrEmpty(this.passwordEditText.Text))
            {
                this.validPassword = false;
            }
            else
            {
                this.validPassword = true;
            }
            UpdateLoginButtonState();
        }

        private void UpdateLoginButtonState()
        {
            // Example: username "a" with an empty password gives true and false, so the button is
            // disabled; typing one password character enables it.
            if (this.validPassword && this.validUsername)
            {
                this.loginButton.EnableButton(this);
            }
            else
            {
                this.loginButton.DisableButton();
            }
        }

        private void ValidateUsernameInput()
        {
            if (string.IsNullOrEmpty(this.usernameEditText.Text))
            {
                this.validUsername = false;
            }
            else
            {
                this.validUsername = true;
            }

            UpdateLoginButtonState();
        }

        private void OpenWebPage(string url)
        {
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Activity.OnTouchEvent receives only touches that no view consumed, so tapping blank
            // space hides the keyboard and takes focus from both fields.
            DismissImeKeyboard();
            return base.OnTouchEvent(e);
        }

        private void DismissImeKeyboard()
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Activity.InputMethodService);
            // CurrentFocus is null when no view holds focus, and then there is no window token to
            // hide the keyboard from.
            if(imm != null && this.CurrentFocus != null)
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);

            if (this.usernameEditText != null)
                this.usernameEditText.ClearFocus();
            if (this.passwordEditText != null)
                this.passwordEditText.ClearFocus();
        }
        #endregion
    }
}
