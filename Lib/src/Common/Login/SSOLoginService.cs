/*
 * Logs a user in to the SSO endpoint with a form POST on a thread-pool thread and reports an
 * SSOLoginResponse through the callback. The outcome comes from response headers: a result code of
 * OK supplies the session id, and ERROR supplies an SSO error code that
 * MapSSOErrorCodeToDisplayErrorCode turns into a display code and status. Timeouts map to
 * 1199/TIMEOUT, and other failures give the generic 1198 error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Lib.Common.Settings;

namespace Lib.Common.Login
{
    public class SSOLoginResponse
    {
        public string SessionID { get; set; }
        public SSOLoginResponseStatus Status { get; set; }
        public int ErrorCode { get; set; }
    }

    public class SSOLoginService : ISSOLoginService
    {
        /// <summary>
        /// Request timeout in milliseconds, applied to HttpWebRequest.Timeout.
        /// </summary>
        private const int Timeout = 5000;

        public void Login(string username, string password, Action<SSOLoginResponse> callback)
        {
            // Starts as the generic error 1198, so any path that sets nothing else reports
            // GENERIC_ERROR. Such paths include a missing or unrecognised result-code header and
            // an unmapped SSO error code.
            var ssoLoginResponse = new SSOLoginResponse { Status = SSOLoginResponseStatus.GENERIC_ERROR, ErrorCode = 1198 };

            // The request runs on a pool thread, so the callback runs there too rather than on the
            // caller's thread.
            ThreadPool.QueueUserWorkItem(x =>
            { 
                var httpWebRequest = WebRequest.Create(Constants.AlnotiaSSOUrl);
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = Timeout;
                // A null proxy sends the request directly instead of through the system proxy.
                httpWebRequest.Proxy = null;

                var args = new System.Collections.Generic.Dictionary<string, string>();
                // Credentials are percent-escaped so characters such as & or = cannot break the
                // form body.
                args.Add("uid", Uri.EscapeDataString(username));
                args.Add("pwd", Uri.EscapeDataString(password));
                args.Add("appid", Constants.SSOAppId);

                string requestParams = string.Join("&", args.Select(kvp => string.Format("{0}={1}", kvp.Key, kvp.Value)));
                // Copy of the body for logging, with the password value replaced by ***.
                string loggedParams = string.Join("&", args.Select(kvp => string.Format("{0}={1}", kvp.Key, kvp.Key == "pwd" ? "***" : kvp.Value)));

                // After escaping the body is ASCII, so its byte count equals its character count
                // and matches ContentLength.
                var buf = Encoding.ASCII.GetBytes(requestParams);
                httpWebRequest.ContentLength = buf.Length;

                try
                {
                    using (var tStream = httpWebRequest.GetRequestStream())
                    {
                        tStream.Write(buf, 0, buf.Length);
                    }

                    Logger.LogRequest((HttpWebRequest)httpWebRequest, loggedParams);

                    // HttpWebRequest throws a WebException for most non-success statuses, so such
                    // responses usually reach the generic catch rather than the status check
                    // below.
                    using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                    {
                        Logger.LogResponse(httpWebResponse, "");

                        if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Writeline("Error fetching data. Server returned status code: " + httpWebResponse.StatusCode);
                            ssoLoginResponse.ErrorCode = 1198;
                            ssoLoginResponse.Status = SSOLoginResponseStatus.GENERIC_ERROR;
                        }
                        else
                        {
                            // Only the exact values ERROR and OK are handled; anything else,
                            // including a missing header, keeps the initial generic error.
                            string resultCode = httpWebResponse.Headers.Get("X-Alnotia-SSO-ResultCode");
                            if (resultCode == "ERROR")
                            {
                                string sso_errorCode = httpWebResponse.Headers.Get("X-Alnotia-SSO-ErrorCode");
                                MapSSOErrorCodeToDisplayErrorCode(ssoLoginResponse, sso_errorCode);
                               
                                string sso_errorId = httpWebResponse.Headers.Get("X-Alnotia-SSO-ErrorId");

                                Logger.Writeline("Error logging in to SSO. ErrorCode:" + sso_errorCode + ". ErrorId:" + sso_errorId);
                            }
                            else if (resultCode == "OK")
                            {
                                string sessionId = httpWebResponse.Headers.Get("X-Alnotia-SSO-SessionID");

                                ssoLoginResponse.Status = SSOLoginResponseStatus.SUCCESSFUL;
                                ssoLoginResponse.SessionID = sessionId;
                            }
                        }
                    }
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
                {
                    ssoLoginResponse.ErrorCode = 1199;
                    ssoLoginResponse.Status = SSOLoginResponseStatus.TIMEOUT;
                    Logger.Writeline("Timeout during request.");
                }
                catch (Exception e)
                {
                    ssoLoginResponse.ErrorCode = 1198;
                    ssoLoginResponse.Status = SSOLoginResponseStatus.GENERIC_ERROR;
                    Logger.Writeline("Exception during sso login: " + e.Message + "\n" + e.StackTrace);
                }

                // Every outcome handled above reaches this call, carrying the final status and
                // code.
                callback(ssoLoginResponse);

            });
        }

        /// <summary>
        /// Translates SSO error strings into display codes 1101–1108. Credential and account
        /// problems give INCORRECT_CREDENTIALS; general and service errors give GENERIC_ERROR.
        /// Unlisted strings, including null, leave the response at 1198/GENERIC_ERROR.
        /// </summary>
        private void MapSSOErrorCodeToDisplayErrorCode(SSOLoginResponse response, String ssoErrorCode)
        {
            switch (ssoErrorCode)
            {
                case "sso.login.invaliduid":
                    response.ErrorCode = 1102;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.invalidpwd":
                    response.ErrorCode = 1103;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.authfail.LoginDoesNotExist":
                    response.ErrorCode = 1104;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.authfail.LoginNotActive":
                    response.ErrorCode = 1105;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.authfail.PasswordNOK":
                    response.ErrorCode = 1106;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.authfail.IllegalArgument":
                    response.ErrorCode = 1107;
                    response.Status = SSOLoginResponseStatus.INCORRECT_CREDENTIALS;
                    break;
                case "sso.login.authfail.GeneralError":
                    response.ErrorCode = 1108;
                    response.Status = SSOLoginResponseStatus.GENERIC_ERROR;
                    break;
                case "sso.error":
                    response.ErrorCode = 1101;
                    response.Status = SSOLoginResponseStatus.GENERIC_ERROR;
                    break;
            }
        }
    }
}
