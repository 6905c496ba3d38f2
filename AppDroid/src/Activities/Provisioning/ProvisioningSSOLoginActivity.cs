/*
 * Runs the first SSO login of provisioning: it collects username, password and mobile number and
 * passes all three to InitialSSOLogin. Each field's TextChanged handler updates one validity flag
 * and recomputes the login button, which is enabled only when all three flags are true.
 * Focus-change handlers then decide whether the red error marks appear, so a field is flagged only
 * after the user leaves it. On every edit the phone field is reformatted by a libphonenumber
 * as-you-type formatter, and enteredPhoneNumber remembers the last formatted text so the handler
 * can ignore its own write and place the cursor. Submitting, or a failed login, resets the
 * password and phone fields.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Extensions;
using App.Droid.Widgets;
using libphonenumber;
using Lib.Common;
using Lib.Common.Provisioning;
using System;
using System.Text;
using static Android.Views.View;
using static Android.Widget.TextView;

namespace App.Droid.Activities.Provisioning
{
    /// <summary>
    /// Rotation and screen-size changes are handled in place and do not recreate the activity; the
    /// saved-state overrides cover recreation for other causes.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoTitleBar", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ProvisioningSSOLoginActivity : BaseActivity
    {
        #region Fields

        private Button forgetPasswordButton;
        private Button helpButton;
        private Button loginButton;
        private CustomEditText passwordEditText;
        private CustomEditText phonenumberEditText;
        private CustomEditText usernameEditText;
        
        private IProvisioningService provisioningService;
        private ITalbetorService talbetorService;

        private bool validUsername;
        private bool validPassword;
        /// <summary>
        /// All three flags start false, and UpdateLoginButtonState needs every one of them.
        /// </summary>
        private bool validPhoneNumber;

        private TextView formatLabelView;

        /// <summary>
        /// Holds the last text written by BuildFormatPhonenumber, or the field text found in
        /// SetupView. A TextChanged whose text equals it is the formatter's own write and is
        /// ignored.
        /// </summary>
        private string enteredPhoneNumber;

        /// <summary>
        /// Set the first time the phone field gains focus, and kept across recreation in the
        /// saved-instance bundle, so error marks are restored only for a field the user has already
        /// touched.
        /// </summary>
        private bool phonenumberHadFocusedOnce;

        AsYouTypeFormatter numberFormatter;

        #endregion
        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.provisioningService = IoC.Current.Resolve<IProvisioningService>();
            this.talbetorService = IoC.Current.Resolve<ITalbetorService>();

            this.enteredPhoneNumber = string.Empty;

            this.SetContentView(Resource.Layout.ProvisioningSSOLogin);

            this.SetupView();
            // The formatter is created with a fixed region code after SetupView, and this one
            // instance is cleared and reused for every reformat.
            numberFormatter = libphonenumber.PhoneNumberUtil.Instance.GetAsYouTypeFormatter("BE");
        }

        private void SetupView()
        {
            this.usernameEditText = base.FindViewById<CustomEditText>(Resource.Id.ProvisioningSSOLoginUsernameEditText);
            this.usernameEditText.FocusChange += OnUsernameFocusChanged;

            this.passwordEditText = base.FindViewById<CustomEditText>(Resource.Id.ProvisioningSSOLoginPasswordEditText);
            this.passwordEditText.FocusChange += OnPasswordFocusChanged;

            this.phonenumberEditText = base.FindViewById<CustomEditText>(Resource.Id.ProvisioningSSOLoginMobileNumberEditText);
            this.phonenumberEditText.InputType = Android.Text.InputTypes.ClassPhone;
            this.phonenumberEditText.FocusChange += OnPhonenumberFocusChanged;

            this.phonenumberEditText.EditorAction += PhonenumberEditText_EditorAction;
            this.phonenumberEditText.SetError(null, null);

            // Seeded before the TextChanged handlers are attached, so the first user edit is
            // compared with what the field already held.
            this.enteredPhoneNumber = this.phonenumberEditText.Text;

            this.formatLabelView = FindViewById<TextView>(Resource.Id.ProvisioningSSOLoginFormatLabel);
            formatLabelView.Visibility = ViewStates.Invisible;

            this.forgetPasswordButton = base.FindViewById<Button>(Resource.Id.ProvisioningSSOLogin_FogetPasswordButton);
            this.forgetPasswordButton.PaintFlags = PaintFlags.UnderlineText;

            this.helpButton = base.FindViewById<Button>(Resource.Id.ProvisioningSSOLogin_HelpButton);
            this.helpButton.PaintFlags = PaintFlags.UnderlineText;

            this.loginButton = base.FindViewById<Button>(Resource.Id.ProvisioningSSOLogin_LoginButton);
            this.loginButton.DisableButton();

            this.SetupTextViewHandlers();
            this.SetupButtonHandlers();

            // Prefills only an empty field, so an existing username is not overwritten; setting
            // the text runs ValidateUsernameInput through the handler attached above.
            if (!string.IsNullOrEmpty(provisioningService.GetLastUsedSSOUsername())
                && string.IsNullOrEmpty(this.usernameEditText.Text))
            {
                this.usernameEditText.Text = provisioningService.GetLastUsedSSOUsername();
            }

            // "04" is the value that ClearInputs writes. Any other text is validated and marked at
            // once, while exactly "04" stays unmarked until the user leaves the field.
            if (!string.Equals("04", this.phonenumberEditText.Text))
            {
                ValidatePhonenumberInput();
                ValidatePhonenumberIndicators();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean("phonenumberHadFocusedOnce", this.phonenumberHadFocusedOnce);
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            this.phonenumberHadFocusedOnce = savedInstanceState.GetBoolean("phonenumberHadFocusedOnce");

            // Runs before base.OnRestoreInstanceState restores the views, so validPhoneNumber is
            // the value computed during OnCreate. Error marks return only for a field the user had
            // already focused.
            if (!validPhoneNumber && phonenumberHadFocusedOnce)
            {
                ValidatePhonenumberIndicators();
            }

            base.OnRestoreInstanceState(savedInstanceState);
        }

        #endregion
        #region Private Methods

        private void OnUsernameFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            ValidateUsernameIndicators();
        }

        private void ValidateUsernameIndicators()
        {
            // The error shows only when the field is invalid and unfocused; gaining focus clears
            // it, so the mark disappears while the user types in the field.
            if (!this.validUsername && !this.usernameEditText.HasFocus)
            {
                this.usernameEditText.SetError(GetString(Resource.String.mandatory_field_not_specified), this.CreateErrorIcon());
            }
            else
            {
                this.usernameEditText.SetError(null, null);
            }
        }

        private void OnPasswordFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            ValidatePasswordIndicators();
        }

        private void ValidatePasswordIndicators()
        {
            // Uses the same rule as the username: an invalid, unfocused field shows the
            // mandatory-field error.
            if (!this.validPassword && !this.passwordEditText.HasFocus)
            {
                this.passwordEditText.SetError(GetString(Resource.String.mandatory_field_not_specified), this.CreateErrorIcon());
            }
            else
            {
                this.passwordEditText.SetError(null, null);
            }
        }

        private void PhonenumberEditText_EditorAction(object sender, EditorActionEventArgs e)
        {
            // Done, Next and ImeNull (Enter on a hardware keyboard) hide the keyboard and clear
            // focus, which shows the phone indicators through OnPhonenumberFocusChanged.
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done ||
                e.ActionId == Android.Views.InputMethods.ImeAction.Next ||
                e.ActionId == Android.Views.InputMethods.ImeAction.ImeNull)
            {
                this.DismissImeKeyboard(this.phonenumberEditText);
            }
        }

        private void OnPhonenumberFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                // Puts the cursor after the last character, so typing continues the number instead
                // of inserting before what is already there.
                this.phonenumberEditText.SetSelection(this.phonenumberEditText.Text.Length);
                this.phonenumberHadFocusedOnce = true;
            }

            // Also runs on gaining focus, where the HasFocus branch clears any error and hides the
            // format label.
            this.ValidatePhonenumberIndicators();
        }

        /// <summary>
        /// Clears focus on all inputs; each field shows its error marks on losing focus. The
        /// keyboard is hidden from the field that had the focus before.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Read before the ClearFocus calls, after which CurrentFocus may no longer point at
            // the field that held focus.
            var focused = this.CurrentFocus;
            if (this.phonenumberEditText != null)
                this.phonenumberEditText.ClearFocus();
            if (this.usernameEditText != null)
                this.usernameEditText.ClearFocus();
            if (this.passwordEditText != null)
                this.passwordEditText.ClearFocus();

            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Activity.InputMethodService);
            if(imm != null && focused != null)
            {
                imm.HideSoftInputFromWindow(focused.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }

            return base.OnTouchEvent(e);
        }

        private void DismissImeKeyboard(EditText editText)
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Activity.InputMethodService);
            if (imm != null && editText != null)
            {
                imm.HideSoftInputFromWindow(editText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                // When this is called for the phone field, clearing focus fires
                // OnPhonenumberFocusChanged and so updates its indicators.
                editText.ClearFocus();
            }
        }

        private void UpdateLoginButtonState()
        {
            // Example: with username and password filled but the phone at "04", validPhoneNumber
            // is false and the button stays disabled.
            if (this.validPhoneNumber && this.validPassword && this.validUsername)
            {
                this.loginButton.EnableButton(this);
            }
            else
            {
                this.loginButton.DisableButton();
            }
        }

        private void SetupTextViewHandlers()
        {
            // Formatting runs before validation, so ValidatePhonenumberInput sees the reformatted
            // text. The write inside BuildFormatPhonenumber fires this handler again, and there
            // the equality guard stops a second reformat.
            this.phonenumberEditText.TextChanged += (a, c) =>
            {
                this.BuildFormatPhonenumber();
                this.ValidatePhonenumberInput();
            };
            this.usernameEditText.TextChanged += (a, c) =>
            {
                this.ValidateUsernameInput();
            };
            this.passwordEditText.TextChanged += (a, c) =>
            {
                this.ValidatePasswordInput();
            };
        }

        private void BuildFormatPhonenumber()
        {
            // Skips the handler's own write, because after reformatting the field holds exactly
            // enteredPhoneNumber.
            if (this.phonenumberEditText.Text != enteredPhoneNumber)
            {
                // oldInput is the text as the user left it, before formatting, while
                // enteredPhoneNumber still holds the previous formatted text.
                var oldInput = this.phonenumberEditText.Text;
                var deletionAtEnd = true;
                var newCharAddedAtEnd = true;
                var oldTextLength = this.phonenumberEditText.Text.Length;
                if (this.enteredPhoneNumber.Length > 0)
                {
                    // True when the edit removed only the last character, for example a previous
                    // "12 3" and a current "12 ". When there was no previous text, it keeps its
                    // true default.
                    deletionAtEnd = this.enteredPhoneNumber.Substring(0, this.enteredPhoneNumber.Length - 1).Equals(this.phonenumberEditText.Text);
                }

                if (this.phonenumberEditText.Text.Length > 0)
                {
                    // True when the edit appended one character, for example a previous "12" and a
                    // current "123". When the field is empty, it keeps its true default.
                    newCharAddedAtEnd = this.phonenumberEditText.Text.Substring(0, this.phonenumberEditText.Text.Length - 1).Equals(this.enteredPhoneNumber);
                }


                var newTextLength = this.phonenumberEditText.Text.Length;
                var cursorPosition = this.phonenumberEditText.SelectionStart;

                var charDeleted = this.enteredPhoneNumber.Length > newTextLength;
                numberFormatter.Clear();

                // A deletion that changed only spaces removed a separator the formatter had
                // inserted, and reformatting would put it straight back, so the character before
                // the cursor is removed instead. Example: previous "12 34", the space is deleted
                // leaving "1234" with the cursor at 2; both strip to "1234", so index 1 is
                // removed, giving "134" with the cursor at 1.
                if (charDeleted && this.enteredPhoneNumber.Replace(" ", "").Equals(oldInput.Replace(" ", "")))
                {
                    oldInput = oldInput.Remove(cursorPosition - 1, 1);
                    cursorPosition--;
                }
                // Spaces are stripped so that the formatter receives only the typed characters.
                var newInput = oldInput.Replace(" ", "");



                // Each InputDigit call returns the whole formatted text so far, so after the loop
                // enteredPhoneNumber is the formatting of the full input; an empty input leaves it
                // empty.
                this.enteredPhoneNumber = "";
                foreach (char c in newInput)
                {
                    this.enteredPhoneNumber = numberFormatter.InputDigit(c);
                }
                // This write fires TextChanged again, and the guard at the top returns because the
                // text now equals enteredPhoneNumber.
                this.phonenumberEditText.Text = this.enteredPhoneNumber;
                // True when formatting inserted characters, such as separators, compared with the
                // user's raw edit.
                var newCharsAdded = this.enteredPhoneNumber.Length > oldTextLength;


                // An edit at the end keeps the cursor at the end. An edit in the middle moves the
                // cursor by the number of characters that formatting added, or otherwise keeps its
                // position, limited to the new length. Example: cursor 3 in a 5-character edit
                // that formats to 6 characters moves to 4.
                if (newCharAddedAtEnd || deletionAtEnd)
                {
                    this.phonenumberEditText.SetSelection(this.phonenumberEditText.Text.Length);
                }
                else if (newCharsAdded)
                {
                    this.phonenumberEditText.SetSelection(cursorPosition + (this.enteredPhoneNumber.Length - oldTextLength));
                }
                else
                {
                    if (cursorPosition > this.phonenumberEditText.Text.Length)
                    {
                        cursorPosition = this.phonenumberEditText.Text.Length;
                    }
                    this.phonenumberEditText.SetSelection(cursorPosition);
                }

            }
        }

        private void ValidatePhonenumberIndicators()
        {
            // Focus or validity hides the marks; only an invalid number in an unfocused field
            // shows the format label, red text and error icon.
            if (this.validPhoneNumber || this.phonenumberEditText.HasFocus)
            {
                this.formatLabelView.Visibility = ViewStates.Invisible;
                this.phonenumberEditText.SetTextColor(Resources.GetColor(Resource.Color.darkgray));
                this.phonenumberEditText.SetError(null, null);
            }
            else
            {
                this.formatLabelView.Visibility = ViewStates.Visible;
                this.phonenumberEditText.SetTextColor(Android.Graphics.Color.Red);
                this.phonenumberEditText.SetError(this.Resources.GetString(Resource.String.provisioning_ssologin_field_mobilenumber_error), this.CreateErrorIcon());
            }
        }

        private void ValidatePhonenumberInput()
        {
            // Texts of five characters or fewer, spaces included, are rejected before the pattern
            // is tried; for example, "04 12" has length 5 and is invalid.
            if (string.IsNullOrEmpty(this.phonenumberEditText.Text)
                    || this.phonenumberEditText.Text.Length <= 5)
            {
                this.validPhoneNumber = false;
            }
            else
            {
                // The pattern comes from RegexHelper and is matched against the number with its
                // spaces removed.
                var regex = RegexHelper.AllowedPhonenumberOnLogin();
                var textWithoutSpaces = this.phonenumberEditText.Text.Replace(" ", "");
                var regexMatch = regex.Match(textWithoutSpaces);
                if(!regexMatch.Success)
                {
                    this.validPhoneNumber = false;
                }
                else
                {
                    // A valid number clears the marks and hides the keyboard as soon as it is
                    // reached, without waiting for focus loss; an invalid one leaves the marks to
                    // the focus handlers.
                    validPhoneNumber = true;
                    this.ValidatePhonenumberIndicators();
                    DismissImeKeyboard(phonenumberEditText);
                }
            }
            // Runs for every outcome, so the button follows the phone flag as it changes in either
            // direction.
            this.UpdateLoginButtonState();
        }

        private void ValidatePasswordInput()
        {
            if (string.IsNullOrEmpty(this.passwordEditText.Text))
            {
                this.validPassword = false;
            }
            else
            {
                this.validPassword = true;
            }
            this.UpdateLoginButtonState();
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
            this.UpdateLoginButtonState();
        }

        private void SetupButtonHandlers()
        {
            this.helpButton.Click += (a, c) =>
            {
                this.OpenWebPage(this.talbetorService.URLHelp);
            };

            this.forgetPasswordButton.Click += (a, c) =>
            {
                this.OpenWebPage(this.talbetorService.URLForgotPassword);
            };

            this.loginButton.Click += (a, c) =>
            {
                // The texts are read before ClearInputs below empties them; the phone number is
                // sent in its formatted form, spaces included.
                this.provisioningService.InitialSSOLogin(this.usernameEditText.Text,
                                                        this.passwordEditText.Text,
                                                        this.phonenumberEditText.Text,
                                                        this.SuccessfulLogin, this.FailedLogin);
                // The request is made first, and then the button is disabled and the fields are
                // reset, whatever the outcome turns out to be.
                this.loginButton.DisableButton();
                ClearInputs();
            };
        }

        private void ClearInputs()
        {
            // Runs on the UI thread so the login callbacks can call it. Resetting the phone text
            // to "04" goes through BuildFormatPhonenumber and validation like a typed edit, and
            // emptying the password disables the login button through ValidatePasswordInput. Focus
            // ends on the password field.
            RunOnUiThread(() =>
            {
                this.passwordEditText.Text = string.Empty;
                this.phonenumberEditText.Text = "04";
                this.phonenumberEditText.SetSelection(this.phonenumberEditText.Text.Length);
                this.usernameEditText.ClearFocus();
                this.phonenumberEditText.ClearFocus();
                this.passwordEditText.RequestFocus();
            });
        }
        private void SuccessfulLogin()
        {
            Finish();
        }

        private void FailedLogin()
        {
            ClearInputs();
        }

        private void OpenWebPage(string url)
        {
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        #endregion
    }
}
