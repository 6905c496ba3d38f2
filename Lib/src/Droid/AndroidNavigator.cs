/*
 * Screen navigation and dialogs for Android behind INavigator. The activity types are assigned
 * from outside. Each Show method resolves the current activity from the container and starts its
 * target from there; the screens that begin a new flow also finish every activity recorded so far.
 * RefreshContext records each current activity except the busy screen in a set guarded by a lock,
 * and FinishAllActivities finishes and empties that set. Dialogs are built on the UI thread and
 * pushed on a stack, so DismissDialog closes the newest one. A bad window token makes the same
 * call retry a second later.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lib.Common;
using Lib.Common.Contracts;
using Java.Net;

namespace Lib.Droid
{
    public class AndroidNavigator : INavigator
    {
        /// <summary>
        /// Every activity seen by RefreshContext since the last FinishAllActivities. It is only
        /// replaced, never cleared, and only under activitiesLock.
        /// </summary>
        HashSet<Activity> activities;
        readonly object activitiesLock = new object();
        Activity context;
        ProgressDialog busyDialog;
        Stack<Dialog> dialogs;
        ITalbetorService talbetorService;

        public Type MainActivity { get; set; }
        public Type SSOLoginScreen { get; set; }
        public Type LandLineSelectScreen { get; set; }
        public Type LinkingNotPossibleScreen { get; set; }
        public Type UnlinkScreen { get; set; }
        public Type LinkConfirmedScreen { get; set; }
        public Type SMSCodeScreen { get; set; }
        public Type RegistrationCompleteScreen { get; set; }
        public Type TermsAndConditionsScreen { get; set; }
        public Type UnlinkSuccessfulScreen { get; set; }
        public Type BusyScreen { get; set; }
        public Type LinkingUnsuccessfulScreen { get; set; }
        public Type SettingsSSOLoginScreen { get; set; }
        public Type UpgradeScreen { get; set; }
        public Type EnterPhoneNumberScreen { get; set; }

        public AndroidNavigator()
        {
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            activities = new HashSet<Activity>();
            dialogs = new Stack<Dialog>();
        }

        void RefreshContext()
        {
            context = (Activity)IoC.Current.Resolve<Android.Content.Context>();

            // The busy screen is kept out of the set, so FinishAllActivities never finishes it;
            // HideBusyScreen closes it instead.
            if (context.GetType() != BusyScreen)
            {
                lock (activitiesLock)
                    activities.Add(context);
            }
        }

        public void ShowMainApp()
        {
            RefreshContext();

            Intent intent = new Intent(context, MainActivity);
            intent.AddFlags(ActivityFlags.NewTask);
            // With NewTask and ClearTask, the main activity becomes the root of a fresh task and
            // the old task is cleared.
            intent.AddFlags(ActivityFlags.ClearTask);

            context.StartActivity(intent);

            // The current activity was recorded by RefreshContext, so it is finished too unless it
            // is the busy screen.
            FinishAllActivities();
        }

        public void ShowSSOLoginScreen()
        {
            RefreshContext();

            context.StartActivity(SSOLoginScreen);
            FinishAllActivities();
        }

        public void ShowLandLineSelectScreen()
        {
            Logger.Writeline("STARTING LANDLINESELECT");
            RefreshContext();
            context.StartActivity(LandLineSelectScreen);
        }

        public void ShowLinkingNotPossibleScreen()
        {
            RefreshContext();
            context.StartActivity(LinkingNotPossibleScreen);
        }

        public void ShowLinkingUnsuccessfulScreen()
        {
            RefreshContext();
            context.StartActivity(LinkingUnsuccessfulScreen);
        }

        public void ShowTwoButtonDialog(string titleText, string message, string positiveText, string negativeText, Action positiveAction = null, Action negativeAction = null)
        {
            RefreshContext();

            // Inflating and showing run on the UI thread, so this method can return before the
            // dialog appears.
            context.RunOnUiThread(() =>
            {
                try
                {
                    var layout = context.LayoutInflater.Inflate(Resource.Layout.popup_two_buttons, null);
                    var titleTextView = layout.FindViewById<TextView>(Resource.Id.popupHeaderTextView);
                    var popupTextView = layout.FindViewById<TextView>(Resource.Id.popupTextView);
                    var okButton = layout.FindViewById<Button>(Resource.Id.okButton);
                    var cancelButton = layout.FindViewById<Button>(Resource.Id.cancelButton);

                    // Line breaks in the title become spaces, so Call\nfailed shows as Call
                    // failed.
                    titleTextView.Text = titleText.Replace("\n", " ");
                    popupTextView.Text = message;

                    // Pushed right after showing; each button handler dismisses this dialog, even
                    // when another opened later.
                    var dialog = new AlertDialog.Builder(context).SetView(layout).Show();
                    dialogs.Push(dialog);

                    okButton.Text = positiveText;
                    okButton.Click += delegate
                    {
                        positiveAction?.Invoke();

                        DismissDialog(dialog);
                    };

                    cancelButton.Text = negativeText;
                    cancelButton.Click += delegate
                    {
                        negativeAction?.Invoke();

                        DismissDialog(dialog);
                    };
                }
                catch (WindowManagerBadTokenException)
                {
                    // If exception is thrown a user is probably already logging in
                    // Try again in a second to give it time
                    ThreadPool.QueueUserWorkItem(e =>
                   {
                       // After a bad token, the whole call is retried one second later from a pool
                       // thread. It goes through RefreshContext again, so it uses whatever
                       // activity is current then, and each new failure queues another try.
                       Thread.Sleep(1000);
                       ShowTwoButtonDialog(titleText, message, positiveText, negativeText, positiveAction, negativeAction);
                   });
                }
            });
        }

        public void ShowSingleButtonDialog(string titleText, string message, string text, Action action = null)
        {
            RefreshContext();

            context.RunOnUiThread(() =>
            {
                try
                {
                    var layout = context.LayoutInflater.Inflate(Resource.Layout.popup_one_button, null);
                    var titleTextView = layout.FindViewById<TextView>(Resource.Id.popupHeaderTextView);
                    var popupTextView = layout.FindViewById<TextView>(Resource.Id.popupTextView);
                    var okButton = layout.FindViewById<Button>(Resource.Id.okButton);
                    // The one-button layout is read for a cancel button that is never used.
                    var cancelButton = layout.FindViewById<Button>(Resource.Id.cancelButton);

                    titleTextView.Text = titleText.Replace("\n", " ");
                    popupTextView.Text = message;

                    // Not cancelable, so the back key and outside taps leave it open; only the OK
                    // button or DismissDialog closes it.
                    var dialog = new AlertDialog.Builder(context).SetView(layout).SetCancelable(false).Show();
                    dialogs.Push(dialog);

                    okButton.Text = text;
                    okButton.Click += delegate
                    {
                        action?.Invoke();

                        DismissDialog(dialog);
                    };
                }
                catch (WindowManagerBadTokenException)
                {
                    // If exception is thrown a user is probably already logging in
                    // Try again in a second to give it time
                    ThreadPool.QueueUserWorkItem(e =>
                    {
                        Thread.Sleep(1000);
                        ShowSingleButtonDialog(titleText, message, text, action);
                    });
                }
            });
        }

        public void ShowUnlinkScreen()
        {
            RefreshContext();

            var intent = new Intent(context, UnlinkScreen);
            // ReorderToFront brings an existing unlink screen in the task to the front instead of
            // creating a second one.
            intent.AddFlags(ActivityFlags.ReorderToFront);

            context.StartActivity(intent);
        }

        public void ShowLinkConfirmedScreen()
        {
            RefreshContext();
            context.StartActivity(LinkConfirmedScreen);
        }

        public void ShowSMSCodeScreen()
        {
            RefreshContext();
            context.StartActivity(SMSCodeScreen);
        }

        public void ShowUnlinkSuccessfulScreen(bool finishAll = true)
        {
            RefreshContext();
            context.StartActivity(UnlinkSuccessfulScreen);
            // With finishAll false, the earlier screens stay open behind the unlink result.
            if (finishAll)
            {
                FinishAllActivities();
            }
        }

        public void GoBackToSSOLoginScreen()
        {
            RefreshContext();
            context.StartActivity(SSOLoginScreen);
            FinishAllActivities();
        }

        public void ShowTermsAndConditionsScreen()
        {
            RefreshContext();
            context.StartActivity(TermsAndConditionsScreen);
            FinishAllActivities();
        }

        public void ShowConditionsOfUseScreen()
        {
            RefreshContext();
            // Opens the same screen as ShowTermsAndConditionsScreen but keeps the other activities
            // open.
            context.StartActivity(TermsAndConditionsScreen);
        }

        public void ShowRegistrationCompleteScreen()
        {
            RefreshContext();
            context.StartActivity(RegistrationCompleteScreen);
            FinishAllActivities();
        }

        public void ShowBusyScreen()
        {
            RefreshContext();
            context.StartActivity(BusyScreen);
        }

        public void HideBusyScreen()
        {
            RefreshContext();

            context.RunOnUiThread(() =>
            {
                // Finishes the busy screen only if the container can resolve an instance of it;
                // otherwise nothing happens.
                if (IoC.Current.CanResolve(BusyScreen))
                {
                    var screen = (Activity)IoC.Current.Resolve(BusyScreen);
                    screen.Finish();
                }
            });
        }

        public void ShowBusyPopup(string message)
        {
            RefreshContext();

            context.RunOnUiThread(() =>
            {
                // An indeterminate spinner with no title. The field holds the latest popup for
                // HideBusyPopup.
                busyDialog = ProgressDialog.Show(context, null, message, true);
            });
        }

        public void HideBusyPopup()
        {
            // Uses the context from the last RefreshContext. The field is checked here and cleared
            // on the UI thread after the dismiss.
            if (busyDialog != null)
            {
                context.RunOnUiThread(() =>
                {
                  try
                  {
                      busyDialog.Dismiss();
                  }
                  catch (global::Java.Lang.RuntimeException) //When closing App with user logged in via SSO dialog tries to dismiss with app.Context (SettingsSSOLogin), but cannot find the root view since user already closed app.
                  {

                  }

                  busyDialog = null;
              });
            }
        }

        void FinishAllActivities()
        {
            // Screens are added from other threads too, so the set is walked and replaced under
            // the lock that RefreshContext adds under.
            lock (activitiesLock)
            {
                foreach (Activity item in activities)
                {
                    if (item.GetType() == LandLineSelectScreen)
                        Logger.Writeline("FINISHING LANDLINESELECT");

                    Logger.Writeline("Finishing " + item.GetType().ToString());
                    item.Finish();
                }

                // The set is replaced after the loop, because a HashSet cannot be modified while
                // it is being enumerated.
                activities = new HashSet<Activity>();
            }
        }

        public void ShowSettingsLoginScreen()
        {
            RefreshContext();

            var intent = new Intent(context, SettingsSSOLoginScreen);
            // ClearTop closes the activities above an existing settings login screen in the task
            // and brings that screen to the front.
            intent.AddFlags(ActivityFlags.ClearTop);

            context.StartActivity(intent);
        }

        public void ShowUpdatedTermsAndConditionsScreen()
        {
            RefreshContext();
            context.StartActivity(TermsAndConditionsScreen);
        }

        public void DismissDialog()
        {
            DismissFirstDialog();
        }

        void DismissDialog(Dialog dialog)
        {
            // Popped when it is the newest; an older one is only dismissed, and popped later as a
            // closed dialog.
            if (dialogs.Count > 0 && dialogs.Peek() == dialog)
                DismissFirstDialog();
            else if (dialog.IsShowing)
                dialog.Dismiss();
        }

        void DismissFirstDialog()
        {
            if (dialogs.Count > 0)
            {
                var dialog = dialogs.Pop();
                // A null or already closed dialog, such as one closed with the back key, is popped
                // without further action.
                if (dialog != null && dialog.IsShowing)
                {
                    try
                    {
                        dialog.Dismiss();
                    }
                    catch (global::Java.Lang.RuntimeException) //When closing App with user logged in via SSO dialog tries to dismiss with app.Context (SettingsSSOLogin), but cannot find the root view since user already closed app.
                    {

                    }
                }
            }
        }

        public void OpenUrl(string url)
        {
            RefreshContext();
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            context.StartActivity(intent);
        }

        public void ShowForcedUpdateScreen()
        {
            // Set before navigating, so the flag is already true when the upgrade screen starts.
            talbetorService.ShowingUpgradeScreen = true;
            RefreshContext();
            context.StartActivity(UpgradeScreen);
            FinishAllActivities();
        }

        public void ShowEnterPhoneNumberScreen()
        {
            RefreshContext();
            context.StartActivity(EnterPhoneNumberScreen);
            FinishAllActivities();
        }
    }
}
