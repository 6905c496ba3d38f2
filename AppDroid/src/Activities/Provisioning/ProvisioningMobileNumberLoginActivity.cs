/*
 * Collects a mobile phone number, reformats it as it is typed, and enables Next only when it
 * matches the login pattern. Next passes the field text to the provisioning service. Every text
 * change runs BuildFormatPhonenumber, which feeds all digits through a libphonenumber as-you-type
 * formatter and places the cursor. It then runs ValidatePhonenumberInput, which sets
 * validPhoneNumber and the button state. ValidatePhonenumberIndicators shows red text, an error
 * icon and a format hint only for an invalid number in a field without focus.
 * phonenumberHadFocusedOnce is kept in the saved instance state so the error can be shown again
 * after a restore.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Extensions;
using App.Droid.Widgets;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;
using libphonenumber;
using System;
using System.Text;

namespace App.Droid.Activities.Provisioning
{
    /// <summary>
    /// Rotation and screen-size changes do not recreate the activity, so the field, the formatter
    /// and the validity flag keep their state. Saved state covers other recreations.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoTitleBar", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    class ProvisioningMobileNumberLoginActivity : BaseActivity
    {
        private Button nextButton;
        private Button cancelButton;
        private CustomEditText phonenumberEditText;

        private IProvisioningService provisioningService;
        private ITalbetorService talbetorService;

        private bool validPhoneNumber;
        private TextView formatLabelView;

        /// <summary>
        /// Last text the formatter produced. Setting the field's Text raises TextChanged again, and
        /// comparing against this value lets BuildFormatPhonenumber skip its own write.
        /// </summary>
        private string enteredPhoneNumber;
        private bool phonenumberHadFocusedOnce = false;

        private AsYouTypeFormatter numberFormatter;

        private INavigator navigator;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.provisioning_mobilephone_login);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            navigator = IoC.Current.Resolve<INavigator>();

            enteredPhoneNumber = string.Empty;

            SetupView();

            // The formatter is created for region "BE" and reused; it is cleared before each
            // reformat.
            numberFormatter = PhoneNumberUtil.Instance.GetAsYouTypeFormatter("BE");
        }

        private void SetupView()
        {
            phonenumberEditText = FindViewById<CustomEditText>(Resource.Id.editTextPhoneNumber);
            phonenumberEditText.InputType = InputTypes.ClassNumber;
            phonenumberEditText.FocusChange += OnPhonenumberFocusChanged;
            phonenumberEditText.EditorAction += PhonenumberEditText_EditorAction;
            phonenumberEditText.SetError(null, null);

            enteredPhoneNumber = phonenumberEditText.Text;

            formatLabelView = FindViewById<TextView>(Resource.Id.formatSupportLabel);
            formatLabelView.Visibility = ViewStates.Invisible;

            nextButton = FindViewById<Button>(Resource.Id.buttonNext);
            nextButton.DisableButton();

            cancelButton = FindViewById<Button>(Resource.Id.buttonCancel);
            cancelButton.Click += OnCancelButtonClick;

            SetupTextViewHandlers();
            SetupButtonHandlers();

            // Setup validation is skipped when the field holds exactly "04", so that value is not
            // marked as an error at start.
            if (!string.Equals("04", phonenumberEditText.Text))
            {
                ValidatePhonenumberInput();
                ValidatePhonenumberIndicators();
            }
            
        }

        private void OnCancelButtonClick(object sender, System.EventArgs e)
        {
            if (provisioningService.NeedsProvisioning)
            {
                navigator.GoBackToSSOLoginScreen();
                Finish();
            }
            else
            {
                Finish();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean("phonenumberHadFocusedOnce", phonenumberHadFocusedOnce);
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            phonenumberHadFocusedOnce = savedInstanceState.GetBoolean("phonenumberHadFocusedOnce");

            // After a restore, a number that is not valid in a field that had focus before gets
            // its error indicators again.
            if (!validPhoneNumber && phonenumberHadFocusedOnce)
            {
                ValidatePhonenumberIndicators();
            }

            base.OnRestoreInstanceState(savedInstanceState);
        }

        private void PhonenumberEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Done, Next and an unspecified action all close the keyboard and clear focus. Through
            // FocusChange, this shows the error indicators if the number is invalid.
            if (e.ActionId == ImeAction.Done ||
                e.ActionId == ImeAction.Next ||
                e.ActionId == ImeAction.Unspecified)
            {
                DismissImeKeyboard(phonenumberEditText);
            }
        }

        private void OnPhonenumberFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            // Gaining focus moves the cursor to the end and records that the field was used. Any
            // focus change refreshes the indicators, so leaving an invalid field marks it.
            if (e.HasFocus)
            {
                phonenumberEditText.SetSelection(phonenumberEditText.Text.Length);
                phonenumberHadFocusedOnce = true;
            }
            ValidatePhonenumberIndicators();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // The focused view is captured before ClearFocus, because the keyboard is hidden
            // through that view's window token.
            var focused = CurrentFocus;
            if (phonenumberEditText != null)
            {
                phonenumberEditText.ClearFocus();
            }

            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            if (inputManager != null && focused != null)
            {
                inputManager.HideSoftInputFromWindow(focused.WindowToken, HideSoftInputFlags.None);
            }

            return base.OnTouchEvent(e);
        }

        private void DismissImeKeyboard(EditText editText)
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            if (inputManager != null && editText != null)
            {
                inputManager.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
                editText.ClearFocus();
            }
        }

        private void UpdateLoginButtonState()
        {
            if (validPhoneNumber)
            {
                nextButton.EnableButton(this);
            }
            else
            {
                nextButton.DisableButton();
            }
        }

        private void SetupTextViewHandlers()
        {
            phonenumberEditText.TextChanged += (sender, e) =>
            {
                BuildFormatPhonenumber();
                ValidatePhonenumberInput();
            };
        }

        /// <summary>
        /// removed is true when the new text equals the old text minus its last character; added is
        /// true when the new text equals the old text plus one character at the end. For example,
        /// typing at the end of "0471 23" gives added true. The formatter's output then becomes the
        /// text, and the cursor goes to the end.
        /// </summary>
        private void BuildFormatPhonenumber()
        {
            if (phonenumberEditText.Text != enteredPhoneNumber)
            {
                var s = phonenumberEditText.Text;
                var removed = true;
                var added = true;
                var oldlength = phonenumberEditText.Text.Length;

                if (enteredPhoneNumber.Length > 0)
                {
                    removed = enteredPhoneNumber.Substring(0, enteredPhoneNumber.Length - 1).Equals(phonenumberEditText.Text);
                }
                if (phonenumberEditText.Text.Length > 0)
                {
                    added = phonenumberEditText.Text.Substring(0, phonenumberEditText.Text.Length - 1).Equals(enteredPhoneNumber);
                }

                var enteredlength = phonenumberEditText.Text.Length;
                var cursorPosition = phonenumberEditText.SelectionStart;
                // A shorter text than the last formatted one means a character was deleted.
                var deletedKey = enteredPhoneNumber.Length > enteredlength;
                numberFormatter.Clear();

                // Deleting only a space leaves the same digits, and the formatter would put the
                // space back. So the character before the cursor is removed too. For example,
                // backspace right after the space in "0471 23" gives "047123" with cursor 4, which
                // becomes "04723" with cursor 3.
                if (deletedKey && enteredPhoneNumber.Replace(" ", "").Equals(s.Replace(" ", "")))
                {
                    s = s.Remove(cursorPosition - 1, 1);
                    cursorPosition--;
                }

                var originalText = s.Replace(" ", "");
                enteredPhoneNumber = "";

                // InputDigit returns the whole formatted text so far, so after the loop
                // enteredPhoneNumber holds the full formatted number. The earlier Clear makes each
                // pass start from nothing.
                foreach (var c in originalText)
                {
                    enteredPhoneNumber = numberFormatter.InputDigit(c);
                }

                // This raises TextChanged again. The nested call sees text equal to
                // enteredPhoneNumber and only validates.
                phonenumberEditText.Text = enteredPhoneNumber;

                var newCharsAdded = enteredPhoneNumber.Length > oldlength;

                // oldlength is the length of the edited text before formatting. An edit in the
                // middle that grew the text shifts the cursor by the growth: cursor 3 with the
                // length going from 6 to 7 gives 4. Otherwise the cursor stays where it was,
                // capped at the text length.
                if (added || removed)
                {
                    phonenumberEditText.SetSelection(phonenumberEditText.Text.Length);
                }
                else if (newCharsAdded)
                {
                    phonenumberEditText.SetSelection(cursorPosition + (enteredPhoneNumber.Length - oldlength));
                }
                else
                {
                    if (cursorPosition > phonenumberEditText.Text.Length)
                    {
                        cursorPosition = phonenumberEditText.Text.Length;
                    }
                    phonenumberEditText.SetSelection(cursorPosition);
                }
            }
        }

        private void ValidatePhonenumberIndicators()
        {
            // A valid number, or a field still being edited, shows the neutral colour with no hint
            // and no error.
            if (validPhoneNumber || phonenumberEditText.HasFocus)
            {
                formatLabelView.Visibility = ViewStates.Invisible;
                phonenumberEditText.SetTextColor(new Color(ResourcesCompat.GetColor(Resources, Resource.Color.tertiary_background, null)));
                phonenumberEditText.SetError(null, null);
            }
            else
            {
                formatLabelView.Visibility = ViewStates.Visible;
                phonenumberEditText.SetTextColor(Color.Red);
                phonenumberEditText.SetError(Resources.GetString(Resource.String.error_field_required_text), this.CreateErrorIcon());
            }
        }

        private void ValidatePhonenumberInput()
        {
            // Five characters or fewer, spaces included, is invalid without checking the pattern.
            // Longer text is checked against RegexHelper.AllowedPhonenumberOnLogin with its spaces
            // removed.
            if (string.IsNullOrEmpty(phonenumberEditText.Text) || phonenumberEditText.Text.Length <= 5)
            {
                validPhoneNumber = false;
            }
            else
            {
                var regex = RegexHelper.AllowedPhonenumberOnLogin();
                var replacedPhonenumber = phonenumberEditText.Text.Replace(" ", "");
                if (regex.Match(replacedPhonenumber).Success)
                {
                    // A match clears the indicators and closes the keyboard at once.
                    validPhoneNumber = true;
                    ValidatePhonenumberIndicators();
                    DismissImeKeyboard(phonenumberEditText);
                }
                else
                {
                    validPhoneNumber = false;
                }
            }
            UpdateLoginButtonState();
        }

        private void SetupButtonHandlers()
        {
            nextButton.Click += (sender, e) =>
            {
                // The text is sent formatted, spaces included.
                provisioningService.ProcessPhoneNumber(phonenumberEditText.Text);
            };
        }
    }
}
