/*
 * Runs the dial-pad tab. Digits from the on-screen buttons, an external keyboard or an intent
 * number are fed one at a time into a libphonenumber AsYouTypeFormatter, and each formatted result
 * is stored through EnteredNumber, which also writes it to the text view. Every change to that
 * text view shrinks the font until the number fits and colours it from the call service's rating.
 * The call button either dials the entered number or, when it is empty, fills in the last called
 * number. OnCreateView builds the views, handlers and formatter, and it relies on OnRealAttach
 * having already resolved the services. The network-quality handler is registered there and
 * removed in OnDestroy.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Content;
using Lib.Common;
using Lib.Common.DMS;
using Lib.Droid;
using Lib.Droid.Permissions;
using libphonenumber;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace App.Droid.Fragments
{
    public class KeypadFragment : ViewPagerFragment
    {
        TextView callEditText;
        int layoutId;
        ImageView removeButton;
        ICallService callService;
        ImageView callButton;
        List<RelativeLayout> dialButtons;
        Regex numberRegex;
        Lib.Droid.IAndroidSoundPlayer soundPlayer;
        ISpecialNumberManager specialNumberManager;
        ITalbetorService talbetorService;
        RelativeLayout qualityLabel;
        View qualityColorView;
        TextView qualityTextView;
        IPermissionManager permissionManager;
        ISnackbarHelper snackbarHelper;
        AsYouTypeFormatter numberFormatter;
        /// <summary>
        /// Backing field of EnteredNumber. It holds the formatter's latest output, spaces included,
        /// and is what the call button and RemoveLastCharacter read.
        /// </summary>
        string enteredNumber;

        /// <summary>
        /// Number to show when the view is created. OnCreateView types it in through EnterNumber
        /// whenever it is non-empty.
        /// </summary>
        public string IntentNumber { get; set; }

        /// <summary>
        /// The setter is the only place the dial text is written, so the view and the stored number
        /// stay equal; the view's TextChanged handler then resizes and recolours it. It needs
        /// SetupView to have run, because callEditText is null before that.
        /// </summary>
        public string EnteredNumber
        {
            get
            {
                return enteredNumber;
            }
            set
            {
                enteredNumber = value;
                callEditText.Text = value;
            }
        }

        /// <summary>
        /// Font bounds in sp for the number text. SetupView can lower maxFontSize to the size the
        /// layout declares.
        /// </summary>
        float minFontSize = 26f;
        float maxFontSize = 34f;

        public KeypadFragment()
        {
        }

        public KeypadFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolves the services and the input regex before any view exists, so OnCreateView can
        /// use callService and talbetorService.
        /// </summary>
        public override void OnRealAttach(Android.App.Activity activity)
        {
            // After the base call has set context, the fragment puts itself in slot 0 of the
            // activity's fragment array.
            base.OnRealAttach(activity);
            (activity as MainActivity).Fragments[0] = this;
            layoutId = Resource.Layout.KeypadTab;
            callService = IoC.Current.Resolve<ICallService>();

            dialButtons = new List<RelativeLayout>();

            numberRegex = Extensions.RegexHelper.AllowedExternalKeyboardInputRegex();
            soundPlayer = IoC.Current.Resolve<IAndroidSoundPlayer>();
            specialNumberManager = IoC.Current.Resolve<ISpecialNumberManager>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
            enteredNumber = String.Empty;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated on first creation and again whenever the service's language
            // differs from the one used for the last inflate. Otherwise the cached view is reused
            // as is.
            if (currentView == null || talbetorService.Language != Language)
            {
                Language = talbetorService.Language;
                currentView = inflater.Inflate(layoutId, container, false);

                // The order matters: SetupPreCallIndicatorView and SetupView find the views that
                // the quality handler and the button setups later use.
                SetupPreCallIndicatorView();
                SetupView();
                SetupDialButtons();
                SetupRemoveButton();
                SetupCallButton();
                // Called once per inflate; the registration of an earlier inflate is replaced.
                RegisterWifiUpdateHandler();
            }

            // The permission manager is resolved once, on the first view creation, and the
            // record-audio check runs at that moment. Later checks come from SetActive.
            if (permissionManager == null)
            {
                permissionManager = IoC.Current.Resolve<IPermissionManager>();
                permissionManager.PermissionCheck(this, "android.permission.RECORD_AUDIO");
            }

            // EnterNumber clears whatever was typed before, so the intent number replaces the
            // current text.
            if (!String.IsNullOrEmpty(IntentNumber))
            {
                EnterNumber(IntentNumber);
            }

            return currentView;
        }

        void SetupPreCallIndicatorView()
        {
            qualityLabel = currentView.FindViewById<RelativeLayout>(Resource.Id.keypad_qualityLabel);
            qualityColorView = qualityLabel.FindViewById<View>(Resource.Id.quality_color);
            qualityTextView = qualityLabel.FindViewById<TextView>(Resource.Id.quality_text);
        }

        void RegisterWifiUpdateHandler()
        {
            callService.UnregisterQualityUpdateHandler(HandleNetworkQualityChanged);
            callService.RegisterQualityUpdateHandler(HandleNetworkQualityChanged);
        }

        /// <summary>
        /// May be called from any thread. The work is queued to the thread pool and then run on the
        /// UI thread, where the helper updates the label text, the colour view and the call button.
        /// </summary>
        public void HandleNetworkQualityChanged(NetworkQuality qualityStatus)
        {
            ThreadPool.QueueUserWorkItem(x =>
            {
                context.RunOnUiThread(() =>
                {
                    Utilities.NetworkQualityIndicatorsHelper.UpdateNetworkQualityIndicator(context, qualityStatus, qualityTextView, qualityColorView, callButton);
                });
            });
        }

        public override void OnDestroy()
        {
            // Unsubscribes so that the call service no longer holds this fragment's handler once
            // the fragment is destroyed.
            callService.UnregisterQualityUpdateHandler(HandleNetworkQualityChanged);
            base.OnDestroy();
        }

        void SetupView()
        {
            callButton = currentView.FindViewById<ImageView>(Resource.Id.call_btn);
            removeButton = currentView.FindViewById<ImageView>(Resource.Id.remove_btn);

            callEditText = currentView.FindViewById<TextView>(Resource.Id.callEditText);
            // TextSize is in pixels, so it is converted to sp before it caps maxFontSize.
            float layoutFontSize = Utilities.LayoutHelper.PixelsToSp(context, callEditText.TextSize);
            if (layoutFontSize < maxFontSize)
            {
                maxFontSize = layoutFontSize;
            }
            EnteredNumber = callEditText.Text;

            callEditText.TextChanged += OnTextViewChanged;
            // Formatter for the "BE" region. It keeps every digit fed so far, so each InputDigit
            // returns the whole formatted number, and it must be cleared before a different number
            // is typed.
            numberFormatter = PhoneNumberUtil.Instance.GetAsYouTypeFormatter("BE");
        }

        /// <summary>
        /// e.Text is the new full text, so size and colour are worked out from the whole number on
        /// each change.
        /// </summary>
        void OnTextViewChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            string text = e.Text.ToString();
            ChangeTextSize(text);
            ChangeTextColor(text);
            callEditText.RefreshDrawableState();
        }

        /// <summary>
        /// Red when the call service rates the number RED, white for every other rating.
        /// </summary>
        void ChangeTextColor(string text)
        {
            if (callService.CheckNumberColor(text) == NumberColor.RED)
            {
                callEditText.SetTextColor(Android.Graphics.Color.Red);
                return;
            }
            callEditText.SetTextColor(Android.Graphics.Color.White);
        }

        /// <summary>
        /// Resets the size to maxFontSize, asks the paint how many characters fit in the view's
        /// width, and lowers the size by 2 sp while the text is longer than that. The loop reads
        /// the current size back from TextSize, which is in pixels, hence PixelsToSp, and its test
        /// uses the size from before the last cut. With bounds 34 and 26, a number that never fits
        /// goes 34, 32, 30, 28, 26 and stops at minFontSize.
        /// </summary>
        void ChangeTextSize(string text)
        {
            float textSize = maxFontSize;
            callEditText.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
            int fittingCharacters = callEditText.Paint.BreakText(text, true, callEditText.Width, null);
            while (text.Length > fittingCharacters && textSize > minFontSize + 2f)
            {
                textSize = Utilities.LayoutHelper.PixelsToSp(context, callEditText.TextSize);
                callEditText.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize - 2f);
                fittingCharacters = callEditText.Paint.BreakText(text, true, callEditText.Width, null);
            }
        }

        void SetupCallButton()
        {
            callButton.Click += OnCallButtonClick;
        }

        /// <summary>
        /// An empty entry does not dial. Instead it fills in the last called number, formatted, so
        /// a second press calls that number. Otherwise the formatted entered number goes to the
        /// call service together with a callback.
        /// </summary>
        void OnCallButtonClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(EnteredNumber))
            {
                string number = callService.GetLastCalledNumber();
                EnteredNumber = FormatPhonenumber(number);
                return;
            }
            callService.CallNumber(EnteredNumber, SuccessFullyCalled);
        }

        /// <summary>
        /// Callback given to CallNumber. It clears the formatter and the text so the next number
        /// starts fresh.
        /// </summary>
        void SuccessFullyCalled()
        {
            numberFormatter.Clear();
            EnteredNumber = string.Empty;
        }

        /// <summary>
        /// Each character is fed to the formatter and each intermediate result is written out, so
        /// the view ends with the fully formatted number.
        /// </summary>
        void EnterNumber(string number)
        {
            numberFormatter.Clear();
            EnteredNumber = string.Empty;
            foreach (char character in number)
            {
                EnteredNumber = numberFormatter.InputDigit(character);
            }
        }

        void SetupRemoveButton()
        {
            removeButton.Click += RemoveButton_Click;
            removeButton.LongClick += RemoveButton_LongClick;
        }

        /// <summary>
        /// A long press on remove clears both the whole number and the formatter.
        /// </summary>
        void RemoveButton_LongClick(object sender, View.LongClickEventArgs e)
        {
            numberFormatter.Clear();
            EnteredNumber = string.Empty;
        }


        /// <summary>
        /// Collects the twelve pad buttons from the current view. The list is rebuilt on every
        /// inflate, so the handlers attach to the new views.
        /// </summary>
        List<RelativeLayout> DialButtons()
        {
            dialButtons = new List<RelativeLayout>();
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_zero));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_one));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_two));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_three));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_four));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_five));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_six));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_seven));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_eight));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_nine));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_star));
            dialButtons.Add(currentView.FindViewById<RelativeLayout>(Resource.Id.bu_hashtag));

            return dialButtons;
        }

        void SetupDialButtons()
        {
            var dialButtons = DialButtons();
            SetButtonEventHandlers(dialButtons);
        }

        /// <summary>
        /// Every button gets the touch handler; only one and zero also get a long-click handler,
        /// for voicemail and '+'.
        /// </summary>
        void SetButtonEventHandlers(List<RelativeLayout> dialButtons)
        {
            foreach (var item in dialButtons)
            {
                item.Touch += DialButtonTouch;

                if(item.Id == Resource.Id.bu_one)
                {
                    item.LongClick += OnOneButtonLongClick;
                }

                if (item.Id == Resource.Id.bu_zero)
                {
                    item.LongClick += OnZeroButtonLongClick;
                }
            }
        }

        /// <summary>
        /// Touch-down plays the tone and enters the button's digit label; any other action stops
        /// the tone. Convert.ToChar throws unless the label text is exactly one character.
        /// </summary>
        void DialButtonTouch(object sender, View.TouchEventArgs e)
        {
            RelativeLayout view = (RelativeLayout)sender;

            if (e.Event.Action == MotionEventActions.Down)
            {
                var button = view.FindViewById<TextView>(Resource.Id.bu_digit);
                soundPlayer.StartSound(button.Text);
                EnteredNumber = numberFormatter.InputDigit(Convert.ToChar(button.Text));
            }
            else
            {
                soundPlayer.StopSound();
            }

            if (view.Id == Resource.Id.bu_one || view.Id == Resource.Id.bu_zero)
            {
                // With true motion handling with stop so touch event is removed, longpress etc doesnt work
                e.Handled = false;
            }
        }

        /// <summary>
        /// A long press on one replaces the text with the voicemail number from the call service.
        /// When no voicemail number is set, it clears the text and formatter and shows a toast
        /// instead.
        /// </summary>
        void OnOneButtonLongClick(object sender, View.LongClickEventArgs e)
        {
            string voiceMailNumber = callService.GetVoiceMailNumber();
            if (!String.IsNullOrEmpty(voiceMailNumber))
            {
                // Drops the "1" that the touch-down already added; the formatter is then cleared
                // so the voicemail number replaces the text.
                RemoveLastCharacter();
                numberFormatter.Clear();
                EnteredNumber = FormatPhonenumber(voiceMailNumber);
            }
            else
            {
                EnteredNumber = String.Empty;
                numberFormatter.Clear();
                Toast.MakeText(context, Resources.GetString(Resource.String.VoicemailNumber_Empty), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// A long press on zero turns the "0" that touch-down entered into "+". RemoveLastCharacter
        /// leaves the formatter holding the shortened number, and then '+' is appended. On an empty
        /// pad, pressing and holding 0 gives "+".
        /// </summary>
        void OnZeroButtonLongClick(object sender, View.LongClickEventArgs e)
        {
            RemoveLastCharacter();
            EnteredNumber = numberFormatter.InputDigit('+');
        }

        void RemoveButton_Click(object sender, EventArgs e)
        {
            RemoveLastCharacter();
        }

        /// <summary>
        /// Removes the last character from the entered number
        /// </summary>
        private void RemoveLastCharacter()
        {
            // Spaces are stripped and the last digit is dropped. Then the rest is retyped into a
            // cleared formatter, since the formatter is only ever fed forward. For example, a
            // shown "0471 23" becomes "04712" and is formatted again.
            if (EnteredNumber.Length > 0)
            {
                numberFormatter.Clear();
                string unformattedNumber = EnteredNumber.Replace(" ", "");
                string shortenedNumber = unformattedNumber.Remove(unformattedNumber.Length - 1);
                EnteredNumber = FormatPhonenumber(shortenedNumber);
                return;
            }
            EnteredNumber = string.Empty;
        }

        /// <summary>
        /// Formats the number
        /// </summary>
        /// <param name="newNumber">Enterd number</param>
        /// <returns>Formatted number</returns>
        private string FormatPhonenumber(string newNumber)
        {
            // Feeds every character into the formatter as it stands, without clearing it, and
            // returns the last result, so callers clear it first when the text should be replaced.
            // Null or empty input returns an empty string.
            string tempFormat = "";
            if (newNumber != null)
            {
                newNumber.ToList().ForEach(character => tempFormat = numberFormatter.InputDigit(character));
            }
            return tempFormat;
        }

        /// <summary>
        /// Updates the number in the view when a key is pressed from the keyboard or the dial pad
        /// </summary>
        /// <param name="character">The char value of the key pressed</param>
        public void KeyPressed(Char character)
        {
            // Only a single digit, '*', '+' or '#' passes; any other key is ignored.
            if(numberRegex.Match(character.ToString()).Success)
            {
                EnteredNumber = numberFormatter.InputDigit(character);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // An empty result array is ignored. Otherwise the results go to the permission
            // manager, which is resolved here if the view was never created.
            if (grantResults.Length != 0)
            {
                if (permissionManager == null)
                {
                    permissionManager = IoC.Current.Resolve<IPermissionManager>();
                }
                permissionManager.PermissionsResult(this, permissions, grantResults);
            }
        }

        /// <summary>
        /// Each time the tab becomes active, the snackbar is hidden and the record-audio permission
        /// is checked again. Each step is skipped while its helper is null.
        /// </summary>
        public override void SetActive()
        {
            base.SetActive();
            if (snackbarHelper != null)
            {
                snackbarHelper.HideSnackbar();
            }
            if (permissionManager != null)
            {
                permissionManager.PermissionCheck(this, "android.permission.RECORD_AUDIO");
            }
        }
    }
}
