/*
 * Shows the authorization server's sign-in page in a full-screen WebView and turns its code
 * redirect into a provisioning token. OnCreate resolves the services and builds the WebView;
 * OnStart loads the page, or shows a no-connection dialog. The nested web view client watches each
 * navigation. A URL on the authorization host that carries "code=" is not loaded but handed to
 * GetTokenFromUrl on a pool thread. Its result comes back on the UI thread through ProcessToken,
 * which gives the token to the provisioning service and finishes the activity. The status field is
 * shared by the delayed busy-popup check, the page-finished callback and the error dialogs.
 */
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.Net.Http;
using Android.OS;
using Android.Webkit;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Helpers;
using Lib.Common.Provisioning;
using System;
using System.Net;

namespace App.Droid.Activities.Provisioning
{
    [Activity(Label = "OAuthWebviewActivity", Theme = "@style/AppTheme.NoTitleBar")]
    public class OAuthWebviewActivity : BaseActivity
    {
        private static string AuthorizeUrl => Lib.Common.Settings.Constants.AuthorizeUrl;

        public WebView Webview { get; private set; }

        private ITalbetorService talbetorService;
        private INavigator navigator;
        private ITranslationService translator;
        private IProvisioningService provisioningService;
        private IConnectionManager connectionManager;

        /// <summary>
        /// Set to Loading by LoadUrl, to Loaded by OnPageFinished and to Error by both error
        /// helpers. It is read only by the delayed check in LoadUrl.
        /// </summary>
        protected Status status;

        protected enum Status
        {
            Loading, Loaded, Error
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The window feature must be requested before SetContentView. It gives the chrome
            // client's SetProgress calls a progress bar to draw.
            RequestWindowFeature(Android.Views.WindowFeatures.Progress);

            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            navigator = IoC.Current.Resolve<INavigator>();
            translator = IoC.Current.Resolve<ITranslationService>();
            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            connectionManager = IoC.Current.Resolve<IConnectionManager>();

            Webview = new WebView(this);
            SetContentView(Webview);

            // Cookies are accepted for the sign-in pages. The per-WebView third-party switch only
            // exists from API 21 (Lollipop), hence the version check.
            CookieManager.Instance.SetAcceptCookie(true);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                CookieManager.Instance.SetAcceptThirdPartyCookies(Webview, true);
            }

            Webview.Settings.JavaScriptEnabled = true;
            Webview.Settings.DomStorageEnabled = true;
            Webview.Settings.SetSupportZoom(true);
            Webview.Settings.BuiltInZoomControls = true;
            Webview.Settings.DisplayZoomControls = false;

            Webview.SetWebChromeClient(new TalbetorWebChromeClient(this));
            Webview.SetWebViewClient(new TalbetorWebViewClient(this));
        }


        protected override void OnStart()
        {
            base.OnStart();
            // OnStart runs each time the activity becomes visible, so the sign-in page is reloaded
            // from the start after returning to it. Without a connection, any open dialog is
            // dismissed first. The error's close action finishes the activity only when
            // provisioning is no longer needed; otherwise the user stays on this screen.
            if (connectionManager.HasInternetConnection)
            {
                LoadUrl();
            }
            else
            {
                navigator.DismissDialog();

                ShowNoInternetError(() =>
                {
                    if (!provisioningService.NeedsProvisioning) { Finish(); }
                });
            }
        }

        private void LoadUrl()
        {
            // The blank page clears whatever was shown before. OnPageFinished ignores about:blank,
            // so status stays Loading until the real page finishes.
            Webview.LoadUrl("about:blank");
            status = Status.Loading;

            var handlerTimeout = new Handler();
            Action actionTimeout = () =>
            {
                if (status == Status.Loading)
                {
                    navigator.ShowBusyPopup(translator.GetString("label_loading"));
                }
            };
            // If the sign-in page finishes within 1000 ms, status is Loaded and the action does
            // nothing. Otherwise the busy popup appears, and OnPageFinished hides it later.
            handlerTimeout.PostDelayed(actionTimeout, 1000);

            // "?lang=" is appended directly, so AuthorizeUrl must not already carry a query
            // string.
            Webview.LoadUrl(AuthorizeUrl + "?lang=" + talbetorService.Language);
        }

        /// <summary>
        /// A URL passes only if it parses as absolute, uses https and has the same host as
        /// AuthorizeUrl, ignoring case; port and path are not compared. For example, an https URL
        /// on that host with a different path passes, while the same URL over http fails.
        /// </summary>
        private static bool IsAuthorizationServerUrl(string url)
        {
            System.Uri candidate;
            var authorize = new System.Uri(AuthorizeUrl);
            return System.Uri.TryCreate(url, UriKind.Absolute, out candidate)
                && candidate.Scheme == System.Uri.UriSchemeHttps
                && string.Equals(candidate.Host, authorize.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Back walks the WebView history only while neither the current page nor the previous
        /// entry is about:blank, so it never returns to the blank page that LoadUrl puts in front
        /// of the sign-in page. With no earlier entry, wvString is null; CanGoBack is then false,
        /// and the condition stops before wvString is used.
        /// </summary>
        public override void OnBackPressed()
        {
            var wvlist = Webview.CopyBackForwardList();

            var wvString = wvlist?.GetItemAtIndex(wvlist.CurrentIndex - 1)?.Url;

            if (Webview.CanGoBack() && !Webview.Url.Equals("about:blank") && !wvString.Equals("about:blank"))
            {
                Webview.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private void ShowNoInternetError(Action action = null)
        {
            // Setting Error also makes a pending busy-popup check do nothing.
            status = Status.Error;

            navigator.HideBusyScreen();
            navigator.ShowSingleButtonDialog("Error Internet", translator.GetString("error_noconnection"), translator.GetString("backend_close"), action);
        }

        private void ShowGenericError(Action action = null)
        {
            // Same effect on status as the no-connection helper.
            status = Status.Error;
            navigator.HideBusyScreen();

            navigator.ShowSingleButtonDialog("Error", translator.GetString("error_wrong"), translator.GetString("backend_close"), action);
        }


        private void ProcessToken(OAuthToken token)
        {
            // The page is blanked before the result is handled, so the redirect page is never left
            // showing. A token with an error gets a dialog whose close ends the activity.
            Webview.LoadUrl("about:blank");
            if (token.Error != null)
            {
                ShowGenericError(() => { Finish(); });
            }
            else
            {
                provisioningService.HandleAuthToken(token);
                Finish();
            }
        }

        /// <summary>
        /// Runs a synchronous download, so it is called off the UI thread; the token or the error
        /// goes back to the UI thread. Any failure shows an error whose close action reloads the
        /// sign-in page. A response with neither access token nor error is ignored.
        /// </summary>
        protected void GetTokenFromUrl(string url)
        {
            try {
                var json = new WebClient().DownloadString(url);
                // The token is handled only if parsing gives an object holding an access token or
                // an error.
                var token = OAuthHelper.ParseDMAccessToken(json);

                if (token != null && (token.DMAccessToken != null || token.Error != null))
                {
                    // If the access token cannot be decoded, there is no salt, so the token is
                    // marked as an error. ProcessToken then shows the generic error instead of
                    // handing the token on.
                    var jwToken = OAuthHelper.DecodeDMAccessCode(token);
                    if (jwToken != null)
                    {
                        token.Salt = jwToken.Salt;
                    }
                    else
                    {
                        token.Error = "Unable to decode salt from JWToken";
                    }
                    RunOnUiThread(() => ProcessToken(token));
                }
            } catch (Exception)
            {
                // The catch covers the download, the parse and the decode. The retry through
                // LoadUrl runs when the dialog's button is pressed.
                RunOnUiThread(() => ShowGenericError(LoadUrl));
            }

        }

        /// <summary>
        /// Forwards the WebView's load progress to the activity's window progress bar.
        /// </summary>
        public class TalbetorWebChromeClient : WebChromeClient
        {
            private OAuthWebviewActivity activity;

            public TalbetorWebChromeClient(OAuthWebviewActivity activity)
            {
                this.activity = activity;
            }

            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                // WebView reports 0 to 100, while window progress runs 0 to 10000. For example, 50
                // becomes 5000.
                activity.SetProgress(newProgress * 100);
            }
        }

        public class TalbetorWebViewClient : WebViewClient
        {
            private OAuthWebviewActivity activity;

            public TalbetorWebViewClient(OAuthWebviewActivity activity)
            {
                this.activity = activity;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Returning true keeps the web view from loading the redirect itself; the code URL
                // is only fetched by GetTokenFromUrl, on a pool thread.
                if (url.Contains("code=") && IsAuthorizationServerUrl(url))
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(x => activity.GetTokenFromUrl(url));
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                // The window title follows the URL being loaded.
                activity.Title = url;
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                // about:blank loads come from LoadUrl, ProcessToken and the error handlers.
                // Skipping them keeps status at Loading and the busy popup up until the real page
                // is done.
                if (!url.Equals("about:blank"))
                {
                    activity.status = Status.Loaded;
                    activity.navigator.HideBusyPopup();
                }
                base.OnPageFinished(view, url);
            }

            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
                // Only main-frame failures replace the page; a failing image or script leaves it
                // as it is. The dialog is chosen by the connection state, with the same close rule
                // as in OnStart.
                if (request.IsForMainFrame)
                {
                    view.LoadUrl("about:blank");
                    if (activity.connectionManager.HasInternetConnection)
                    {
                        activity.ShowGenericError();
                    } else
                    {
                        activity.navigator.DismissDialog();

                        activity.ShowNoInternetError(() =>
                        {
                            if (!activity.provisioningService.NeedsProvisioning) { activity.Finish(); }
                        });
                    }
                }
            }

            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
                // Any HTTP error status on the main page blanks it and shows the generic error.
                if (request.IsForMainFrame) {
                    view.LoadUrl("about:blank");
                    activity.ShowGenericError();
                }
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                // The base implementation cancels the request, so the page does not load. This
                // handler shows the error for every SSL error, main frame or not.
                base.OnReceivedSslError(view, handler, error);
                activity.ShowGenericError();
            }
        }
    }
}
