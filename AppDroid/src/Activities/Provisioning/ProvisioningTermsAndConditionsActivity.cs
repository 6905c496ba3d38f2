/*
 * Shows the terms and conditions as HTML-formatted text. The user's answer goes to the
 * provisioning service while provisioning is needed, and to the terms manager otherwise.
 * SwitchButtonView shows Agree and Disagree when provisioning is needed or acceptance is required,
 * and a single OK button otherwise. OnBackPressed blocks Back in the same cases that show Agree
 * and Disagree.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Provisioning;
using System;

namespace App.Droid.Activities.Provisioning
{
    [Activity]
    public class ProvisioningTermsAndConditionsActivity : BaseActivity
    {
        private Button agreeButton;
        private Button disagreeButton;
        private IProvisioningService provisioningService;
        private TextView termsAndConditionsTextView;
        private Button okButton;
        private Lib.Common.ITermsManager termsManager;
    protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            termsManager = IoC.Current.Resolve<ITermsManager>();

            SetContentView(Resource.Layout.provisioning_terms_and_conditions);

            this.SetupActionBarLogo();

            SetupView();

            SetupButtonActions();
        }

        private void SetupButtonActions()
        {
            agreeButton.Click += (object sender, EventArgs e) => {
                // NeedsProvisioning is read at click time, so the answer goes to whichever owner
                // applies at that moment; the activity then closes.
                if(provisioningService.NeedsProvisioning)
                {
                    provisioningService.AcceptTermsAndConditions();
                } else
                {
                    termsManager.AcceptTermsAndConditions();
                }
                Finish();
            };

            disagreeButton.Click += (object sender, EventArgs e) =>
            {
                // Declining is routed the same way as agreeing and also closes the screen.
                if (provisioningService.NeedsProvisioning)
                {
                    provisioningService.DeclineTermsAndConditions();
                }
                else
                {
                    termsManager.DeclineTermsAndConditions();
                }
                Finish();
            };

            // OK records nothing; it only closes the terms view.
            okButton.Click += (object sender, EventArgs e) =>
            {
                Finish();
            };
        }

        private void SetupView()
        {
            termsAndConditionsTextView = FindViewById<TextView>(Resource.Id.termsAndConditionsText);
            // The manager's terms text is parsed as HTML into styled spans for the TextView.
            ISpanned formatted = Html.FromHtml(termsManager.GetTermsAndConditions());
#pragma warning disable CS0618 //Api 24 not supported (yet)
            termsAndConditionsTextView.TextFormatted = formatted;
#pragma warning restore CS0618

            disagreeButton = FindViewById<Button>(Resource.Id.buttonTermsDisagree);
            agreeButton = FindViewById<Button>(Resource.Id.buttonTermsAgree);
            okButton = FindViewById<Button>(Resource.Id.buttonTermsOk);
            SwitchButtonView(provisioningService.NeedsProvisioning);
        }

        /// <summary>
        /// Agree and Disagree are shown when provisioning is needed or acceptance is required. For
        /// example, needsProvisioning false with MustAcceptTermsAndConditions true still shows
        /// them. Invisible, unlike Gone, keeps the hidden row's space in the layout.
        /// </summary>
        private void SwitchButtonView(bool needsProvisioning)
        {
            Lib.Common.Logger.Writeline("Mustaccept termsandconditions is " + termsManager.MustAcceptTermsAndConditions);
            if (needsProvisioning || termsManager.MustAcceptTermsAndConditions)
            {
                FindViewById<LinearLayout>(Resource.Id.linearLayoutOkButton).Visibility = Android.Views.ViewStates.Invisible;
                FindViewById<LinearLayout>(Resource.Id.linearLayoutAgreeDisagree).Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.linearLayoutOkButton).Visibility = Android.Views.ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.linearLayoutAgreeDisagree).Visibility = Android.Views.ViewStates.Invisible;
            }
        }

        /// <summary>
        /// While Agree/Disagree is shown (during provisioning, or when acceptance is required) Back
        /// does nothing, so the user must agree or disagree.
        /// </summary>
        public override void OnBackPressed()
        {
            if(!provisioningService.NeedsProvisioning && !termsManager.MustAcceptTermsAndConditions)
            {
                base.OnBackPressed();
            }
            //obligatory no code in else statement here
        }
    }
}
