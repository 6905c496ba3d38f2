/*
 * Runs the in-call screen: it shows who is on the line, the call status, duration and network
 * quality, and offers end, hold, mute, speaker, keypad and hand-over-to-mobile controls. OnCreate
 * resolves services from IoC, inflates the layout and looks up views, then registers status,
 * hangup, duration, quality and handover callbacks with ICallService. Callbacks from the call
 * service go through the thread pool and RunOnUiThread before they touch views. Cleanup
 * unregisters those callbacks, disables the sensor and finishes the activity; hangup, an IDLE
 * status, the end button and OnDestroy all reach it. Speaker, mute and keypad state live in
 * boolean fields that the click handlers flip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Util;
using Android.Views.Animations;
using App.Droid.Activities.Shared;
using App.Droid.Utilities;
using Lib.Common;
using Lib.Common.Calling;
using Lib.Common.Contracts;
using Lib.Common.Settings;
using Lib.Droid;
using Contact = Lib.Droid.Contact;
using App.Droid.Recievers;
using App.Droid.Extensions;

namespace App.Droid.Activities.MainApplication
{
    [Activity(MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation, Theme = "@style/AppTheme.NoTitleBar")]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "be.dalrevel.talbetor.MainActivity")]
    public class CallViewActivity : BaseActivity
    {
        /// <summary>
        /// Bounds in sp for the dial text auto-shrink in OnDialingTextViewChanged, which starts at
        /// maxFontSize and steps down by 2.
        /// </summary>
        private readonly float minFontSize = 26;
        private readonly float maxFontSize = 34;

        // Buttons
        private ImageView contactImageView;
        private TextView durationTextView;
        private ImageButton endCallButton;
        private ImageButton holdButton;
        private ImageButton keypadButton;
        private ImageButton microphoneButton;
        private ImageButton mobileButton;
        private ImageButton speakerButton;

        // Labels
        private TextView nameTextView;
        private TextView phonenumberTextView;
        private TextView statusLabelView;

        private ICallService callService;
        private IContactsProvider contactService;
        private string phoneNumber;
        private AudioManager audioManager;
        /// <summary>
        /// Local record of the mute state. Only the microphone button changes it, and it decides
        /// which icon and which call service method the next click uses.
        /// </summary>
        private bool isMuted;
        /// <summary>
        /// True means the keypad is hidden and the next keypad click shows it; false means the
        /// keypad is shown.
        /// </summary>
        private bool enableKeyPad;
        /// <summary>
        /// Null when no contact matches the current phone number, in which case
        /// SetupContactInformation shows the unknown-caller text.
        /// </summary>
        private Contact? contact;
        private RelativeLayout callingView;
        private RelativeLayout keypadView;
        private List<RelativeLayout> keypadButtons;
        private TextView dialTextView;
        private IGalvorioSDK galvorioSdkService;
        /// <summary>
        /// Tracks whether the speaker route is on. Setup sets it on tablets without a headset, and
        /// speaker clicks and HeadsetStateChanged change it.
        /// </summary>
        private bool enableSpeaker;
        /// <summary>
        /// Filters single characters from a hardware keyboard before they reach the dial text.
        /// </summary>
        private Regex numberRegex;
        private RelativeLayout qualityLabel;
        private View qualityColorView;
        private TextView qualityTextView;
        private IAndroidSoundPlayer soundPlayer;
        private ISensorService sensorService;
        private IDeviceManager deviceManager;
        private ITalbetorService talbetorService;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            callService = IoC.Current.Resolve<ICallService>();
            contactService = IoC.Current.Resolve<IContactsProvider>();
            galvorioSdkService = IoC.Current.Resolve<IGalvorioSDK>();
            soundPlayer = IoC.Current.Resolve<IAndroidSoundPlayer>();
            sensorService = IoC.Current.Resolve<ISensorService>();
            deviceManager = IoC.Current.Resolve<IDeviceManager>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            keypadButtons = new List<RelativeLayout>();
            isMuted = false;
            enableSpeaker = false;
            enableKeyPad = true;
            numberRegex = RegexHelper.AllowedExternalKeyboardInputRegex();

            // Static hook so the headset receiver can reach this screen; OnDestroy lets go of it.
            HeadsetBroadcastReceiver.Activity = this;

            // The layout must be set before SetupView, because every FindViewById there depends on
            // it.
            SetContentView(Resource.Layout.Call);
            // The phone number and contact must be read before SetupView, because
            // SetupContactInformation uses both.
            phoneNumber = callService.CurrentPhoneNumber;
            contact = contactService.GetContactByPhoneNumber(phoneNumber);
            audioManager = (AudioManager)GetSystemService(AudioService);

            SetupView();

            // Callbacks are registered only after SetupView, because their handlers write to the
            // views it finds.
            RegisterCallStatus();
            RegisterDurationStatus();
            RegisterWifiUpdateHandler();
            callService.RegisterHandoverCallback(HandoverStatusChanged);
            sensorService.EnableSensor();
        }

        private void RegisterDurationStatus()
        {
            callService.RegisterCallDurationUpdateHandler(HandleDurationStatus);
        }

        /// <summary>
        /// The duration arrives as a number of seconds. The work is queued to the thread pool and
        /// then posted with RunOnUiThread, because Android views may only be changed on the UI
        /// thread.
        /// </summary>
        private void HandleDurationStatus(int duration)
        {
            ThreadPool.QueueUserWorkItem(
                x =>
                {
                    UpdateDuration(duration);
                });
        }

        private void UpdateDuration(int duration)
        {
            RunOnUiThread(() => {
                    UpdateDurationIndicator(duration);
                });
        }

        private void UpdateDurationIndicator(int duration)
        {
            // TimeSpan(days, hours, minutes, seconds) treats duration as seconds, so 125 becomes 2
            // minutes 5 seconds before the extension formats it.
            string time = new TimeSpan(0, 0, 0, duration).FormatTimeInToLocalizedString();
            durationTextView.Text = time;
        }

        private void RegisterCallStatus()
        {
            // Status and hangup are registered together here and removed together in Cleanup.
            callService.RegisterCallStatusCallback(HandleCallStatus);
            callService.RegisterHangupCallback(HandleHangup);
        }

        /// <summary>
        /// A hangup reported by the call service closes the screen the same way the end button
        /// does.
        /// </summary>
        private void HandleHangup()
        {
            Cleanup();
        }

        private void HandleCallStatus(CallStatusResponse response)
        {
            ThreadPool.QueueUserWorkItem(
                x =>
                {
                    UpdateCallStatus(response);
                });
        }

        private void UpdateCallStatus(CallStatusResponse response)
        {
            RunOnUiThread(() => {
                    UpdateCallStatusIndicator(response);
                });
        }

        /// <summary>
        /// Maps each status to the label text; a status not listed leaves the screen unchanged.
        /// IDLE closes the screen, and UNKNOWN and FORWARDED both show the disconnected text.
        /// </summary>
        private void UpdateCallStatusIndicator(CallStatusResponse response)
        {
            switch (response.CurrentStatus)
            {
                case CallStatus.CONNECTING:
                    statusLabelView.Text = Resources.GetString(Resource.String.txt_call_setup);
                    return;
                case CallStatus.IDLE:
                    Cleanup();
                    return;
                case CallStatus.HOLD:
                    SetupHoldIndicator();
                    statusLabelView.Text = GetString(Resource.String.txt_call_hold);
                    return;
                case CallStatus.ALERTING:
                    statusLabelView.Text = GetString(Resource.String.txt_call_alerting);
                    return;
                case CallStatus.OUTGOING:
                    statusLabelView.Text = GetString(Resource.String.txt_call_queued);
                    return;
                case CallStatus.INCOMING:
                    statusLabelView.Text = GetString(Resource.String.txt_call_incoming);
                    return;
                // Only a connected call unlocks the keypad and hold buttons and decides whether
                // hand-over is offered. The hold icon is refreshed here as well so that it matches
                // IsAbleToHold.
                case CallStatus.CONNECTED:
                    statusLabelView.Text = Resources.GetString(Resource.String.txt_call_connected);
                    EnableWhenCallStatusConnected();
                    SetupHoldIndicator();
                    return;
                case CallStatus.UNKNOWN:
                    statusLabelView.Text = GetString(Resource.String.txt_call_disconnected);
                    return;
                case CallStatus.FORWARDED:
                    statusLabelView.Text = GetString(Resource.String.txt_call_disconnected);
                    return;
            }
        }
        /// <summary>
        /// Clearing the color filter removes the grey tint applied in SetupCallViewButtons, so the
        /// buttons look active again.
        /// </summary>
        private void EnableWhenCallStatusConnected()
        {
            keypadButton.Enabled = true;
            keypadButton.ClearColorFilter();
            holdButton.Enabled = true;
            holdButton.ClearColorFilter();
            CheckViaMobileEnabled();
        }

        private void SetupView ()
        {
            SetupCallView();
            SetupKeyPadView();
            SetupPreCallIndicatorView();
        }
		/// <summary>
		/// Only looks up the quality views. HandleNetworkQualityChanged fills them once the call
		/// service reports quality.
		/// </summary>
		private void SetupPreCallIndicatorView(){
			qualityLabel = FindViewById<RelativeLayout>(Resource.Id.qualityArea);
			qualityColorView = FindViewById<View>(Resource.Id.networkQuality);
			qualityTextView = FindViewById<TextView>(Resource.Id.qualityText);
        }
        private void RegisterWifiUpdateHandler()
        {
            callService.RegisterQualityUpdateHandler(HandleNetworkQualityChanged);
        }

        /// <summary>
        /// Public so it can be passed as a callback. Like the other handlers, it reaches the UI
        /// thread through the thread pool and RunOnUiThread before the helper updates the quality
        /// text and color.
        /// </summary>
        public void HandleNetworkQualityChanged(NetworkQuality qualityStatus)
        {
            ThreadPool.QueueUserWorkItem(
                x =>
                {
                    RunOnUiThread(() =>
                            NetworkQualityIndicatorsHelper.UpdateNetworkQualityIndicator(this, qualityStatus, qualityTextView, qualityColorView, null)
                        );
                });
        }

        private void SetupCallView()
        {
            nameTextView = FindViewById<TextView>(Resource.Id.nameText);
            phonenumberTextView = FindViewById<TextView>(Resource.Id.phonenumberText);
            durationTextView = FindViewById<TextView>(Resource.Id.durationText);
            statusLabelView = FindViewById<TextView>(Resource.Id.statusLabel);
            contactImageView = FindViewById<ImageView>(Resource.Id.contactImageView);

            SetupContactInformation();
            SetupCallViewButtons();
            // On a tablet with no wired or Bluetooth A2DP headset, the speaker icon starts active
            // and enableSpeaker is true, and OnSpeakerButtonClick ignores clicks in that same
            // case. This step changes only the icon and the flag and makes no SDK call.
            if (deviceManager.IsTablet() && !IsHeadsetConnected)
            {
                speakerButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.speaker_active));
                enableSpeaker = true;
            }
        }
        /// <summary>
        /// Keypad, hold and mobile start disabled and tinted with the disabled color until the call
        /// reaches CONNECTED. The end, microphone and speaker buttons work from the start.
        /// </summary>
        private void SetupCallViewButtons()
        {
            endCallButton = FindViewById<ImageButton>(Resource.Id.endCallButton);
            endCallButton.Click += EndCallButton_Click;

            keypadButton = FindViewById<ImageButton>(Resource.Id.keypadButton);
            keypadButton.Enabled = false;
            keypadButton.SetColorFilter(Colors.DisabledColor());
            keypadButton.Click += KeypadButton_Click;

            microphoneButton = FindViewById<ImageButton>(Resource.Id.microphoneButton);
            microphoneButton.Click += MicrophoneButton_Click;

            speakerButton = FindViewById<ImageButton>(Resource.Id.speakerButton);
            speakerButton.Click += OnSpeakerButtonClick;

            holdButton = FindViewById<ImageButton>(Resource.Id.holdButton);
            holdButton.Enabled = false;
            holdButton.SetColorFilter(Colors.DisabledColor());
            holdButton.Click += HoldButton_Click;

            // No click handler is attached here; CheckViaMobileEnabled adds it once hand-over is
            // allowed.
            mobileButton = FindViewById<ImageButton>(Resource.Id.mobileButton);
            mobileButton.Enabled = false;
            mobileButton.SetColorFilter(Colors.DisabledColor());
        }

        /// <summary>
        /// Runs on every CONNECTED status, which can arrive more than once. Removing the handler
        /// before adding it keeps a single handler on the button.
        /// </summary>
        private void CheckViaMobileEnabled()
        {
            if (callService.ShowHandoverButton)
            {
                mobileButton.Enabled = true;
                mobileButton.ClearColorFilter();
                mobileButton.Click -= OnHandoverToMobileButtonClick;
                mobileButton.Click += OnHandoverToMobileButtonClick;
            }
            else
            {
                mobileButton.Enabled = false;
                mobileButton.SetColorFilter(Colors.DisabledColor());
            }
        }

        /// <summary>
        /// Chooses the name and picture. A matched contact gives its display name and photo, with
        /// the default image when there is no photo URI or the image cannot be loaded. With no
        /// contact, the unknown-caller text is shown. The number is shown in both cases.
        /// </summary>
        private void SetupContactInformation()
        {
            if (contact.HasValue)
            {
                phonenumberTextView.Text = phoneNumber;
                nameTextView.Text = contact.Value.DisplayName;

                if (contact.Value.PhotoUri != null)
                {
                    // This runs during OnCreate, before layout, when the view width is usually 0,
                    // so the requested size is normally 400.
                    var image = contactService.GetImageForContact(
                        contact.Value.PhotoUri,
                        Math.Max(400, contactImageView.Width)
                    );

                    if (image != null)
                    {
                        contactImageView.SetImageBitmap(image);
                    }
                    else
                    {
                        contactImageView.SetImageResource(Resource.Drawable.defaultContactImage);
                    }
                }
                else
                {
                    contactImageView.SetImageResource(Resource.Drawable.defaultContactImage);
                }
            }
            else
            {
                phonenumberTextView.Text = phoneNumber;
                nameTextView.Text = Resources.GetString(Resource.String.unknown_caller);

                contactImageView.SetImageResource(Resource.Drawable.defaultContactImage);
            }
        }

        private void SetupKeyPadView()
        {
            callingView = FindViewById<RelativeLayout>(Resource.Id.callingView);
            keypadView = FindViewById<RelativeLayout>(Resource.Id.keypadlayout);
            // The dial text sits inside the keypad layout, so it is looked up from keypadView
            // rather than from the activity.
            dialTextView = keypadView.FindViewById<TextView>(Resource.Id.dialText);

            dialTextView.TextChanged += OnDialingTextViewChanged;

            HandlingKeypadButtons();
        }

        /// <summary>
        /// Fits the typed digits on one line. It resets the size to maxFontSize, then, while
        /// BreakText reports that fewer characters fit than the text has, reads the current size
        /// back in sp and sets it 2 lower. Assuming the sp conversion round-trips, the sizes go 34,
        /// 32, 30, 28, 26. The check uses the size read before the last step, so the loop stops
        /// once 28 has been read and 26 set, which is minFontSize.
        /// </summary>
        private void OnDialingTextViewChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.Text.ToString();
            var newSp = maxFontSize;

            dialTextView.SetTextSize(ComplexUnitType.Sp , newSp );
            
            // BreakText returns how many characters, measured forward, fit within the view width
            // at the current size.
            int charsToShow = dialTextView.Paint.BreakText(text, true, dialTextView.Width, null);

            while (text.Length > charsToShow && newSp > minFontSize+2)
            {
                newSp = LayoutHelper.PixelsToSp(this, dialTextView.TextSize);

                dialTextView.SetTextSize(ComplexUnitType.Sp, newSp - 2);

                charsToShow = dialTextView.Paint.BreakText(text, true, dialTextView.Width, null);
            }

            dialTextView.RefreshDrawableState();
        }

        /// <summary>
        /// When IsAbleToHold is true, a click holds the call; otherwise it resumes it. The icon is
        /// then refreshed from the service's new state.
        /// </summary>
        private void HoldButton_Click(object sender, EventArgs e)
        {
            if (callService.IsAbleToHold)
            {
                callService.HoldCall();
            }
            else
            {
                callService.UnHoldCall();
            }
            SetupHoldIndicator();
        }

        /// <summary>
        /// hold_active is shown when the service says the call cannot be held, the same case in
        /// which the click handler resumes the call.
        /// </summary>
        private void SetupHoldIndicator()
        {
            if (!callService.IsAbleToHold)
            {
                holdButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.hold_active));
            }
            else
            {
                holdButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.hold));
            }
        }

        /// <summary>
        /// Ignored on a tablet without a headset, where setup keeps the speaker on.
        /// </summary>
        private void OnSpeakerButtonClick(object sender, EventArgs e)
        {
            if (deviceManager.IsTablet() && !IsHeadsetConnected)
            {
                return;
            }
            SetupSpeakerIndicator();
        }

        /// <summary>
        /// Flips enableSpeaker: routes audio through the SDK to the earphone or the speaker and
        /// swaps the icon to match.
        /// </summary>
        private void SetupSpeakerIndicator()
        {
            if (enableSpeaker)
            {
                DisableSpeaker();
                speakerButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.speaker));
                enableSpeaker = false;
            }
            else
            {
                EnableSpeaker();
                speakerButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.speaker_active));
                enableSpeaker = true;
            }
        }

        private void EnableSpeaker()
        {
            galvorioSdkService.SwitchToSpeaker();
        }

        private void DisableSpeaker()
        {
            galvorioSdkService.SwitchToEarphone();
        }

        private void MuteMicrophone()
        {
            callService.MuteCall();
        }

        private void UnMuteMicrophone()
        {
            callService.UnMuteCall();
        }

        private void MicrophoneButton_Click(object sender, EventArgs e)
        {
            SetupMicrophoneIndicator();
        }

        /// <summary>
        /// Flips isMuted. When muted, it unmutes through the call service and shows the plain icon;
        /// otherwise it mutes and shows the active icon.
        /// </summary>
        private void SetupMicrophoneIndicator()
        {
            if (isMuted)
            {
                microphoneButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.microphone));
                UnMuteMicrophone();
                isMuted = false;
            }
            else
            {
                microphoneButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.microphone_active));
                MuteMicrophone();
                isMuted = true;
            }
        }

        /// <summary>
        /// enableKeyPad true shows the keypad and false hides it. Each branch sets the flag for the
        /// next click.
        /// </summary>
        private void KeypadButton_Click(object sender, EventArgs e)
        {
            if (enableKeyPad)
            {
                SetupEnabledKeyPad();
            }
            else
            {
                SetupDisabledKeyPad();
            }
        }

        /// <summary>
        /// Hiding happens at once, with no animation.
        /// </summary>
        private void SetupDisabledKeyPad()
        {
            contactImageView.Visibility = ViewStates.Visible;
            keypadView.Visibility = ViewStates.Invisible;

            enableKeyPad = true;
        }

        /// <summary>
        /// The keypad fades in and becomes Visible only when the fade ends. The contact picture is
        /// hidden at once so the two do not overlap.
        /// </summary>
        private void SetupEnabledKeyPad()
        {
            contactImageView.Visibility = ViewStates.Invisible;

            AlphaAnimation fadeIn = Animations.FadeIn(100);
            fadeIn.FillBefore = false;

            keypadView.StartAnimation(fadeIn);
            fadeIn.AnimationEnd += FadeIn_AnimationEnd;

            enableKeyPad = false;
        }

        private void FadeIn_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            keypadView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Ignores the requested animations and always uses the slide-in and slide-out from the top
        /// for any transition passed through this method.
        /// </summary>
        public override void OverridePendingTransition(int enterAnim, int exitAnim)
        { 
            base.OverridePendingTransition(Resource.Animation.slide_in_top, Resource.Animation.slide_out_top);
        }

        /// <summary>
        /// Touch is used rather than Click so that press and release can start and stop the key
        /// tone.
        /// </summary>
        private void HandlingKeypadButtons()
        {
            keypadButtons = LoadKeypadButtons();

            foreach (var button in keypadButtons)
            {
                button.Touch += OnDialButtonTouch;
            }
        }

        /// <summary>
        /// On a press, it reads the text of the button's inner dialTextButton, sends it as DTMF
        /// through the SDK, starts its tone and appends it to the dial text. Every other action,
        /// such as release, move or cancel, stops the tone.
        /// </summary>
        private void OnDialButtonTouch(object sender, View.TouchEventArgs e)
        {
            var button = ((RelativeLayout)sender);

            var motionEvent = e.Event.Action;

            if (motionEvent == MotionEventActions.Down) {
                var textView = button.FindViewById<TextView>(Resource.Id.dialTextButton);

                galvorioSdkService.SendDtmf(textView.Text);
                soundPlayer.StartSound(textView.Text);

                dialTextView.Append(textView.Text);
                return;
            }

            soundPlayer.StopSound();
        }

        /// <summary>
        /// The twelve keypad cells, digits 0 to 9 plus star and hash, each looked up inside
        /// keypadView.
        /// </summary>
        private List<RelativeLayout> LoadKeypadButtons()
        {
            return new List<RelativeLayout> {
                keypadView.FindViewById<RelativeLayout>(Resource.Id.zeroText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.oneText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.twoText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.threeText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.fourText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.fiveText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.sixText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.sevenText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.eightText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.nineText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.starText),
                keypadView.FindViewById<RelativeLayout>(Resource.Id.hashText),
            };
        }

        private void OnHandoverToMobileButtonClick(object sender, EventArgs e)
        {
            callService.HandoverToMobile();
        }

        /// <summary>
        /// Ends the call in the service first, then closes the screen through Cleanup.
        /// </summary>
        private void EndCallButton_Click(object sender, EventArgs e)
        {
            callService.HangupCall();
            Cleanup();
        }
        /// <summary>
        /// Unregisters the five service callbacks, disables the sensor and finishes the activity.
        /// It can run more than once for one call, for example from the end button and again from
        /// OnDestroy.
        /// </summary>
        private void Cleanup ()
        {
            callService.UnregisterCallStatusCallback(HandleCallStatus);
            callService.UnregisterHangupCallback(HandleHangup);
            callService.UnregisterCallDurationUpdateHandler(HandleDurationStatus);
            sensorService.DisableSensor();
            Finish();
            callService.UnregisterQualityUpdateHandler(HandleNetworkQualityChanged);
            callService.UnregisterHandoverCallback(HandoverStatusChanged);
        }

        /// <summary>
        /// Clears the static receiver hook only if it still points at this instance, so that a
        /// newer call screen holding the hook keeps it.
        /// </summary>
        protected override void OnDestroy()
        {
            Cleanup();
            if (HeadsetBroadcastReceiver.Activity == this)
            {
                HeadsetBroadcastReceiver.Activity = null;
            }
            base.OnDestroy();
        }
        /// <summary>
        /// Hardware keyboard keys are only added to the dial text; unlike keypad touches, they send
        /// no DTMF.
        /// </summary>
        public override bool OnKeyUp([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            KeyPressed(e.DisplayLabel);

            return base.OnKeyUp(keyCode, e);
        }

        /// <summary>
        /// Only characters that match numberRegex are appended; all others are dropped.
        /// </summary>
        private void KeyPressed(char character)
        {
            if (numberRegex.Match(character.ToString()).Success)
            {
                dialTextView.Append(character.ToString());
            }
        }

        /// <summary>
        /// Back opens the home screen as a new task instead of closing the call screen. The base
        /// method is not called, so the activity stays alive.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent home = new Intent(Intent.ActionMain);
            home.AddCategory(Intent.CategoryHome);
            home.SetFlags(ActivityFlags.NewTask);
            StartActivity(home);
        }

        /// <summary>
        /// Changes the icon only while the mobile button is enabled: true shows the hand-over icon
        /// and false shows the received variant.
        /// </summary>
        private void HandoverStatusChanged(bool enabled)
        {
            if (enabled)
            {
                if (mobileButton.Enabled)
                {
                    mobileButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.mobile_hand_over));
                }
            }
            else
            {
                if (mobileButton.Enabled)
                {
                    mobileButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.mobile_hand_over_received));
                }
            }
        }

        /// <summary>
        /// Reads the audio manager again on each access. A wired headset or Bluetooth A2DP counts
        /// as connected.
        /// </summary>
        private bool IsHeadsetConnected
        {
            get
            {
                var audioManager = (AudioManager)GetSystemService(AudioService);
                return audioManager.WiredHeadsetOn || audioManager.BluetoothA2dpOn;
            }
        }

        /// <summary>
        /// Public so that the headset receiver can call it through its static hook. It sets only
        /// the icon and enableSpeaker and makes no SDK routing call, so the next speaker click
        /// toggles from the new flag.
        /// </summary>
        public void HeadsetStateChanged(bool connected)
        {
            if (connected)
            {
                speakerButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.speaker_active));
                enableSpeaker = true;
            }
            else
            {
                speakerButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.speaker));
                enableSpeaker = false;
            }
        }

        /// <summary>
        /// While sensorService reports Activated and the device model is in the Constants model
        /// list, every touch is consumed by returning true and never reaches the views.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (sensorService.Activated && Constants.SamsungIPv6WorkaroundModels.Contains(talbetorService.Model))
            {
                return true;
            }
            return base.DispatchTouchEvent(ev);
        }
    }
}
