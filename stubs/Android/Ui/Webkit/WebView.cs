// Stand-in for Android.Webkit (WebView, WebViewClient, WebChromeClient, WebSettings, CookieManager, the request/error
// types) and Android.Net.Http.SslError: pages load over HTTP(S) with System.Net.Http; the client hears of each page start,
// finish, redirect (ShouldOverrideUrlLoading) and error on the main thread. A page's form fields can be typed into and
// its submit button tapped from the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public partial class WebView : ViewGroup
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Instance.Cookies });
        WebViewClient client = new WebViewClient();
        WebChromeClient chrome = new WebChromeClient();
        readonly List<string> history = new List<string>();
        int index = -1;
        int loads;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url => index >= 0 ? history[index] : null;

        /// <summary>The page's text and its form fields (what the device shows and types into).</summary>
        internal string PageText { get; private set; } = "";

        internal Form PageForm { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
            chrome = client;
        }

        public void LoadUrl(string url)
        {
            Navigate(url, null);
        }

        public bool CanGoBack()
        {
            return index > 0;
        }

        public void GoBack()
        {
            if (CanGoBack())
            {
                // Android's GoBack moves to the previous entry and keeps the later ones for going
                // forward. Here the previous URL is fetched again as a new load, and Show then
                // drops every entry after it, so forward history is lost.
                index -= 2;
                Navigate(history[index + 1], null);
            }
        }

        public WebBackForwardList CopyBackForwardList()
        {
            return new WebBackForwardList(history.ToList(), index);
        }

        /// <summary>Loads a page (a GET, or a form's POST) on a worker; a newer load cancels an older one.</summary>
        internal void Navigate(string url, FormUrlEncodedContent post)
        {
            int load = ++loads;
            if (url == "about:blank")
            {
                Post(() => Show(load, url, "", ""));
                return;
            }
            Post(() =>
            {
                if (load != loads)
                {
                    return;
                }
                client.OnPageStarted(this, url, null);
                // Progress is reported only as 10 here and as 100 in Show, whereas Android reports
                // intermediate values while the page loads.
                chrome.OnProgressChanged(this, 10);
                Interlocked.Increment(ref AndroidStub.MainThread.Loading);
                Task.Run(async () =>
                {
                    try
                    {
                        await Fetch(load, url, post);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref AndroidStub.MainThread.Loading);
                    }
                });
            });
        }

        async Task Fetch(int load, string url, FormUrlEncodedContent post)
        {
            var request = new WebResourceRequest(url);
            try
            {
                for (int redirects = 0; redirects < 10; redirects++)
                {
                    var response = await http.SendAsync(new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post });
                    post = null;
                    var body = await response.Content.ReadAsStringAsync();
                    var location = response.Headers.Location;
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
                    {
                        string next = new Uri(new Uri(url), location).AbsoluteUri;
                        bool overridden = false;
                        AndroidStub.MainThread.Run(() => overridden = load == loads && client.ShouldOverrideUrlLoading(this, next));
                        if (overridden || load != loads)
                        {
                            return;
                        }
                        url = next;
                        request = new WebResourceRequest(url);
                        Post(() => client.OnPageStarted(this, next, null));
                        continue;
                    }
                    Post(() =>
                    {
                        if (load != loads)
                        {
                            return;
                        }
                        if ((int)response.StatusCode >= 400)
                        {
                            client.OnReceivedHttpError(this, request, new WebResourceResponse((int)response.StatusCode, response.ReasonPhrase));
                        }
                        Show(load, url, body, response.Content.Headers.ContentType?.MediaType);
                    });
                    return;
                }
            }
            catch (HttpRequestException e) when (e.InnerException is AuthenticationException)
            {
                // A certificate failure goes to OnReceivedSslError, and the load ends there
                // whatever the client does. This SslErrorHandler has no Proceed, unlike Android's,
                // which can let the page load anyway.
                Post(() => client.OnReceivedSslError(this, new SslErrorHandler(), new SslError(url)));
            }
            catch (Exception e)
            {
                Post(() => client.OnReceivedError(this, request, new WebResourceError(e.Message)));
            }
        }

        void Show(int load, string url, string body, string mediaType)
        {
            if (load != loads)
            {
                return;
            }
            history.RemoveRange(index + 1, history.Count - index - 1);
            history.Add(url);
            index = history.Count - 1;
            PageForm = Form.Parse(url, body);
            PageText = mediaType == null || mediaType.Contains("html") ? Android.Text.Html.FromHtml(Regex.Replace(body, @"<(script|style|form)[\s\S]*?</\1>", "", RegexOptions.IgnoreCase)).ToString() : body;
            chrome.OnProgressChanged(this, 100);
            client.OnPageFinished(this, url);
        }

        /// <summary>A page's form: its fields by name and its submit button.</summary>
        internal sealed class Form
        {
            public string Action;
            public bool IsPost;
            public readonly List<(string Name, string Type, string Value)> Fields = new List<(string, string, string)>();
            public string Submit;

            static string Attribute(string tag, string name)
            {
                var match = Regex.Match(tag, name + "\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
                return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
            }

            public static Form Parse(string url, string html)
            {
                var form = Regex.Match(html ?? "", @"<form\b[^>]*>", RegexOptions.IgnoreCase);
                if (!form.Success)
                {
                    return null;
                }
                var result = new Form
                {
                    Action = new Uri(new Uri(url), Attribute(form.Value, "action") ?? url).AbsoluteUri,
                    IsPost = string.Equals(Attribute(form.Value, "method"), "post", StringComparison.OrdinalIgnoreCase)
                };
                foreach (Match input in Regex.Matches(html, @"<(input|button)\b[^>]*>", RegexOptions.IgnoreCase))
                {
                    string type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                    if (type == "submit" || input.Groups[1].Value.ToLowerInvariant() == "button")
                    {
                        result.Submit = Attribute(input.Value, "value") ?? "Submit";
                    }
                    else if (Attribute(input.Value, "name") != null)
                    {
                        result.Fields.Add((Attribute(input.Value, "name"), type, Attribute(input.Value, "value") ?? ""));
                    }
                }
                return result;
            }

            public bool Type(string name, string text)
            {
                int i = Fields.FindIndex(f => f.Name == name && f.Type != "hidden");
                if (i < 0)
                {
                    return false;
                }
                Fields[i] = (Fields[i].Name, Fields[i].Type, text);
                return true;
            }
        }

        /// <summary>The user typing into a field of the page; false when it has no such field.</summary>
        internal bool TypeInto(string name, string text)
        {
            return PageForm != null && PageForm.Type(name, text);
        }

        /// <summary>The user tapping the page's submit button (by its text); false when it has none.</summary>
        internal bool Submit(string text)
        {
            var form = PageForm;
            if (form == null || form.Submit != text)
            {
                return false;
            }
            var content = new FormUrlEncodedContent(form.Fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
            if (form.IsPost)
            {
                Navigate(form.Action, content);
            }
            else
            {
                Navigate(form.Action + (form.Action.Contains("?") ? "&" : "?") + content.ReadAsStringAsync().Result, null);
            }
            return true;
        }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }

        /// <summary>By default the page is not loaded over a certificate that fails its check.</summary>
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            handler.Cancel();
        }
    }

    public partial class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// The value is only stored and no script ever runs, since Show strips script elements. In
        /// Android, true lets pages run JavaScript.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }

        public void SetSupportZoom(bool support)
        {
        }
    }

    public partial class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; } = new CookieContainer();

        bool acceptCookie = true;

        /// <summary>
        /// The flag is only stored. Cookies still go into and out of the shared container used by
        /// every request, unlike Android, where false stops cookies being accepted.
        /// </summary>
        public void SetAcceptCookie(bool accept)
        {
            acceptCookie = accept;
        }

        /// <summary>
        /// Both arguments are ignored here, unlike Android, where this sets whether the given
        /// WebView accepts third-party cookies.
        /// </summary>
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
        }
    }

    public interface IWebResourceRequest : IJavaObject
    {
        bool IsForMainFrame { get; }
        Android.Net.Uri Url { get; }
    }

    sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url)
        {
            Url = Android.Net.Uri.Parse(url);
        }

        public bool IsForMainFrame => true;

        public Android.Net.Uri Url { get; }
    }

    public partial class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public partial class WebResourceResponse : Java.Lang.Object
    {
        internal WebResourceResponse(int statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public int StatusCode { get; }

        public string ReasonPhrase { get; }
    }

    public partial class SslErrorHandler : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here, unlike Android, where it cancels the pending load; in this stub that
        /// load has already stopped.
        /// </summary>
        public void Cancel()
        {
        }
    }

    public partial class WebBackForwardList : Java.Lang.Object
    {
        readonly List<string> urls;

        internal WebBackForwardList(List<string> urls, int current)
        {
            this.urls = urls;
            CurrentIndex = current;
        }

        public int CurrentIndex { get; }

        public WebHistoryItem GetItemAtIndex(int index)
        {
            return index >= 0 && index < urls.Count ? new WebHistoryItem(urls[index]) : null;
        }
    }

    public partial class WebHistoryItem : Java.Lang.Object
    {
        internal WebHistoryItem(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}

namespace Android.Net.Http
{
    public partial class SslError : Java.Lang.Object
    {
        internal SslError(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
