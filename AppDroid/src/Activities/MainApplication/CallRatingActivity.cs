/*
 * Shows a one-to-five star rating screen and reports the user's choice for the call through
 * ICallService. OnCreate resolves the service, inflates the layout, looks up the five star rows
 * and the close button, then wires their clicks. Each click reports a single rating and closes the
 * screen.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Lib.Common;
using Lib.Common.Enums;
using App.Droid.Activities.Shared;
using App.Droid.Extensions;

namespace App.Droid.Activities.MainApplication
{
    [Activity(MainLauncher = false)]
    public class CallRatingActivity : BaseActivity
    {
        private ImageButton closeButton;
        private ICallService callService;
        private RelativeLayout fiveStars;
        private RelativeLayout threeStars;
        private RelativeLayout fourStars;
        private RelativeLayout twoStars;
        private RelativeLayout oneStar;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            callService = IoC.Current.Resolve<ICallService>();

            SetContentView(Resource.Layout.CallRating);
            this.SetupActionBarLogo();
            SetupView();

            RegisterClickHandlers();
        }

        /// <summary>
        /// Must run after SetupView, because the handlers attach to the views it looks up. Each
        /// star row maps to its own CallRating value.
        /// </summary>
        private void RegisterClickHandlers()
        {
            fiveStars.Click += (a, c) => RateCall(CallRating.FIVE);
            fourStars.Click += (a, c) => RateCall(CallRating.FOUR);
            threeStars.Click += (a, c) => RateCall(CallRating.THREE);
            twoStars.Click += (a, c) => RateCall(CallRating.TWO);
            oneStar.Click += (a, c) => RateCall(CallRating.ONE);
            closeButton.Click += OnCloseButtonClick;
        }
        /// <summary>
        /// Shared by all five rows: it reports the rating and then closes the screen.
        /// </summary>
        private void RateCall(CallRating rating)
        {
            callService.RateCall(rating);
            Finish();
        }

        /// <summary>
        /// Closing without choosing still reports a rating, NO_RATING, before the screen closes.
        /// </summary>
        private void OnCloseButtonClick(object sender, System.EventArgs e)
        {
            callService.RateCall(CallRating.NO_RATING);
            Finish();
        }

        private void SetupView()
        {
            closeButton = FindViewById<ImageButton>(Resource.Id.closeImageButton);
            fiveStars = FindViewById<RelativeLayout>(Resource.Id.fiveStars);
            fourStars = FindViewById<RelativeLayout>(Resource.Id.fourStars);
            threeStars = FindViewById<RelativeLayout>(Resource.Id.threeStars);
            twoStars = FindViewById<RelativeLayout>(Resource.Id.twoStars);
            oneStar = FindViewById<RelativeLayout>(Resource.Id.oneStar);
        }
    }
}
