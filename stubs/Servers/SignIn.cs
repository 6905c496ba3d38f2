// Stand-in for the operator's web sign-in: the OAuth authorize page with its code redirect and token (a JWT signed
// with this stand-in's own RSA key), and the SSO sign-on that answers in X-Alnotia-SSO-* headers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Stubs.Servers
{
    public class SignIn
    {
        public const string AuthorizePath = "/comserver/oauth2.0/authorize";
        public const string TokenPath = "/comserver/oauth2.0/token";
        public const string SsoPath = "/sso/ext/signon.do";

        private readonly Dms dms;
        /// <summary>
        /// A new 2048-bit key is made for each SignIn, so PublicKeyPem changes from run to run and
        /// tokens signed in an earlier run no longer verify. The app must take OAuthPublicKey from
        /// the current Settings().
        /// </summary>
        private readonly RSA rsa = RSA.Create(2048);
        private readonly Dictionary<string, Account> codes = new Dictionary<string, Account>();

        /// <summary>The PEM the app checks the token's signature with.</summary>
        public string PublicKeyPem { get { return rsa.ExportSubjectPublicKeyInfoPem(); } }

        public SignIn(Dms dms)
        {
            this.dms = dms;
        }

        /// <summary>GET: the sign-in form. POST (user, password, lang): a redirect to the token URL with a code, or the form again.</summary>
        public string Authorize(HttpContext ctx, IFormCollection form)
        {
            var lang = WebUtility.HtmlEncode(form != null ? (string)form["lang"] : (string)ctx.Request.Query["lang"]);
            var message = "";
            if (form != null)
            {
                var account = dms.FindUser(form["user"]);
                if (account != null && account.Password == form["password"])
                {
                    var code = RandomNumberGenerator.GetHexString(24, true);
                    lock (codes)
                    {
                        codes[code] = account;
                    }
                    ctx.Response.StatusCode = 302;
                    ctx.Response.Headers.Location = ctx.Request.Scheme + "://" + ctx.Request.Host + TokenPath + "?code=" + code;
                    return "";
                }
                message = "<p id=\"error\">Unknown user or wrong password</p>";
            }
            ctx.Response.ContentType = "text/html; charset=utf-8";
            return "<html lang=\"" + lang + "\"><body>" + message + "<form method=\"post\" action=\"" + AuthorizePath + "\">"
                + "<input type=\"hidden\" name=\"lang\" value=\"" + lang + "\"/><input name=\"user\"/>"
                + "<input name=\"password\" type=\"password\"/><input type=\"submit\" value=\"Sign in\"/></form></body></html>";
        }

        /// <summary>GET ?code=: {dm_access_token, error, expires_in}; the token's salt is the DMS session. A code serves once.</summary>
        public string Token(HttpContext ctx)
        {
            Account account;
            lock (codes)
            {
                var code = (string)ctx.Request.Query["code"] ?? "";
                if (codes.TryGetValue(code, out account)) codes.Remove(code);
            }
            ctx.Response.ContentType = "application/json";
            if (account == null)
            {
                return new JsonObject { ["dm_access_token"] = null, ["error"] = "invalid_grant", ["expires_in"] = 0 }.ToJsonString();
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var payload = new JsonObject
            {
                ["iss"] = ctx.Request.Scheme + "://" + ctx.Request.Host + "/comserver",
                ["salt"] = dms.NewSession(account),
                ["iat"] = now,
                ["exp"] = now + 3600
            };
            var signed = Base64Url("{\"alg\":\"RS256\",\"typ\":\"JWT\"}") + "." + Base64Url(payload.ToJsonString());
            var signature = rsa.SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var jwt = signed + "." + Base64Url(signature);
            return new JsonObject { ["dm_access_token"] = jwt, ["error"] = null, ["expires_in"] = 3600 }.ToJsonString();
        }

        private static string Base64Url(string text)
        {
            return Base64Url(Encoding.UTF8.GetBytes(text));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>POST uid, pwd, appid: the result in headers, the DMS session as SessionID.</summary>
        public string Sso(HttpContext ctx, IFormCollection form)
        {
            var account = dms.FindUser(form["uid"]);
            string error = account == null ? "sso.login.invaliduid" : account.Password != form["pwd"] ? "sso.login.invalidpwd" : null;
            var headers = ctx.Response.Headers;
            headers["X-Alnotia-SSO-ResultCode"] = error == null ? "OK" : "ERROR";
            if (error == null)
            {
                headers["X-Alnotia-SSO-SessionID"] = dms.NewSession(account);
            }
            else
            {
                headers["X-Alnotia-SSO-ErrorCode"] = error;
                headers["X-Alnotia-SSO-ErrorId"] = Guid.NewGuid().ToString();
            }
            return "";
        }
    }
}
