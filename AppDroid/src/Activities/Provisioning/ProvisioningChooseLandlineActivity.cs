/*
 * Lets the user pick one of their fixed landlines from a list and passes the choice to the
 * provisioning service. The views are wired in SetupView only once landline data exists. OnCreate
 * does this at once when the service already has landlines; otherwise OnRestart asks the service
 * to refresh and then sets up or rebuilds the list. Tapping a row highlights its availability
 * label, remembers the landline and enables Select according to the provisioning mode.
 * BuildLandLineList resets all of that whenever the list is rebuilt.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Adapters;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;
using System;

namespace App.Droid.Activities.Provisioning
{
    [Activity]
    public class ProvisioningChooseLandLineActivity : BaseActivity
    {   
        private Button cancelButton;
        private ListView landLineListView;
        private IProvisioningService provisioningService;
        private INavigator navigator;
        private ITranslationService translator;
        private Button selectButton;
        private LandLineListViewAdapter landLineListViewAdapter;
        private FixedLandLine selectedLandLineItem;
        private TextView landLineTextView;
        /// <summary>
        /// List position of the highlighted row; -1 means no row is highlighted.
        /// </summary>
        private int previousPosition;
        /// <summary>
        /// Set by the first restart and cleared only by a Select tap, so later restarts before that
        /// tap do not ask for another refresh.
        /// </summary>
        private bool restarting;

        public ProvisioningChooseLandLineActivity()
        {
            previousPosition = -1;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            
            navigator = IoC.Current.Resolve<INavigator>();
            translator = IoC.Current.Resolve<ITranslationService>();
            selectedLandLineItem = null;

            SetContentView(Resource.Layout.provisioning_choose_landline);

            this.SetupActionBarLogo();

            // Without landline data the view is wired only once a refresh on restart brings it,
            // so until then the buttons and list stay inactive.
            if (provisioningService.GetFixedLandLines() != null)
            {
                SetupView();
            }
        }

        private void SetupView()
        {
            cancelButton = FindViewById<Button>(Resource.Id.buttonCancel);
            cancelButton.Click += OnCancelButtonClick;

            selectButton = FindViewById<Button>(Resource.Id.buttonSelect);
            selectButton.DisableButton();
            selectButton.Click += OnSelectButtonClick;

            landLineListView = FindViewById<ListView>(Resource.Id.landLineListView);
            landLineListView.ItemClick += OnLandlineClick;

            landLineTextView = FindViewById<TextView>(Resource.Id.chooseLandlineLabel);
            // When the device is already provisioned, the screen is used for unlinking and the
            // label uses that wording.
            if (!provisioningService.NeedsProvisioning)
            {
                landLineTextView.Text = translator.GetString("label_chooselandlineunlink");
            }

            BuildLandLineList();
        }

        private void OnLandlineClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var pos = e.Position;

            ChangeAvailableSlotTextViewColor(pos);

            // The chosen landline comes from the adapter by list position, not from the row view.
            selectedLandLineItem = landLineListViewAdapter.GetSelectedLandLine(pos);

            ChangeSelectButtonIndication();
        }

        /// <summary>
        /// During provisioning, any selected landline enables Select. Otherwise only a landline
        /// with at least one device does; for example, Devices.Count 0 keeps the button disabled.
        /// </summary>
        private void ChangeSelectButtonIndication()
        {
            if (!provisioningService.NeedsProvisioning)
            {
                if (selectedLandLineItem.Devices.Count > 0)
                {
                    selectButton.EnableButton(this);

                }
                else
                {
                    selectButton.DisableButton();
                }
            }
            else
            {
                selectButton.EnableButton(this);
            }
        }

        private void ChangeAvailableSlotTextViewColor(int position)
        {
            // Tapping the highlighted row again changes nothing.
            if (this.previousPosition != position)
            {
                // GetChildAt counts visible rows, so the position is taken from the first visible
                // one; a previous row scrolled out of sight has no view to recolour.
                var currentSlotTextView = landLineListView.GetChildAt(position - landLineListView.FirstVisiblePosition).FindViewById<TextView>(Resource.Id.landLine_Available);
                currentSlotTextView.SetTextColor(this.Resources.GetColorStateList(Resource.Color.clr_orange));

                // At -1 there is no earlier row to return to the normal colour.
                if (this.previousPosition != -1)
                {
                    var previousSlotTextView = landLineListView.GetChildAt(previousPosition - landLineListView.FirstVisiblePosition)?.FindViewById<TextView>(Resource.Id.landLine_Available);
                    previousSlotTextView?.SetTextColor(this.Resources.GetColorStateList(Resource.Color.primary_text_color));
                }

                this.previousPosition = position;
            }
        }

        private void OnSelectButtonClick(object sender, EventArgs e)
        {
            // Clearing the flag lets the next restart refresh the landlines again.
            restarting = false;

            // A null selection, as BuildLandLineList leaves it, sends the user to the
            // unlink-devices screen instead.
            if (selectedLandLineItem != null)
            {
                provisioningService.SelectLandLine(selectedLandLineItem);
            }
            else
            {
                provisioningService.GoToUnlinkDevicesScreen();
            }
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // During provisioning, Cancel also returns to the SSO login screen; otherwise it only
            // closes this screen.
            if(provisioningService.NeedsProvisioning)
            {
                navigator.GoBackToSSOLoginScreen();
                Finish();
            }
            else
            {
                Finish();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            if(!restarting)
            {
                restarting = true;
                Console.WriteLine("Choose landline restart");
                // The callback may come off the UI thread, so the list is rebuilt via
                // RunOnUiThread; a screen created without landline data is set up now.
                provisioningService.RefreshLandlines(() =>
                {
                    RunOnUiThread(() =>
                    {
                        if (landLineListView == null)
                        {
                            SetupView();
                        }
                        else
                        {
                            BuildLandLineList();
                        }
                    });
                });
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public void BuildLandLineList()
        {
            // A new list has no highlighted row and no selection, so Select waits for a tap again.
            previousPosition = -1;
            selectedLandLineItem = null;
            // selectButton must already be found by SetupView, so this runs only after the view is
            // set up.
            selectButton.DisableButton();
            landLineListViewAdapter = new LandLineListViewAdapter(this);
            landLineListView.Adapter = landLineListViewAdapter;
        }
    }
}
