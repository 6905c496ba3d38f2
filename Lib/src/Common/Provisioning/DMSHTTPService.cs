/*
 * Builds requests for the device management server's app service endpoints, sends them with
 * HttpWebRequest and reports each outcome through a callback. Each public method puts its
 * arguments into a key/value dictionary, wraps it in a DMSRequest with an HTTP verb and an
 * endpoint type, and hands it to Execute. Execute runs on a thread-pool thread. It turns GET
 * parameters into a query string and POST parameters into a JSON or form body, then fills a
 * DMSHTTPResponse<T> from the reply. Several methods send a SHA-256 hash of "account:password" in
 * place of the password itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

using Lib.Common.DMS;
using Lib.Common.Calling;
using Lib.Common.Extensions;
using Lib.Common.Contracts;
using Lib.Common.Helpers;
using Lib.Common.Enums;

using Newtonsoft.Json;

namespace Lib.Common.Provisioning
{
    public class DMSHTTPService : IDMSHTTPService
    {
        private ITalbetorService talbetorService;
        /// <summary>
        /// Copied from Constants when the instance is created, so a later change to
        /// Constants.GalvorioDMSUrl only reaches services built afterwards. Endpoint method names
        /// are appended straight after it, so the base must end with the path separator.
        /// </summary>
        private string GalvorioDMSUrl = Settings.Constants.GalvorioDMSUrl;
        /// <summary>
        /// Milliseconds, assigned to HttpWebRequest.Timeout, which bounds both opening the request
        /// stream and waiting for the response. When it expires, Execute reports
        /// ResponseStatus.TIMEOUT.
        /// </summary>
        private int Timeout = 15000;

        public DMSHTTPService()
        {
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
        }

        public void BindFixedNumber(string VOIPDeviceId, string sessionId, string appVersion, string brand, string model,
            string osVersion, string tcVersion, string MSISDN, string smsCode, string phoneNumberId, string language,
            VOIPOrderInput voipOrderInput, Action<DMSHTTPResponse<BindFixedNumberResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dm_access_token", sessionId);
            parameters.Add("appVersion", appVersion);
            parameters.Add("Brand", brand);
            parameters.Add("Model", model);
            parameters.Add("osVersion", osVersion);
            parameters.Add("tcVersion", tcVersion);
            parameters.Add("smsCode", smsCode);
            parameters.Add("VOIPOrderInput", voipOrderInput);

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.BindFixedNumber, parameters);
            // With sendAsJson set, Execute serializes the dictionary with Json.NET, so
            // VOIPOrderInput goes out as a nested JSON object rather than a string, and no value
            // needs URL-escaping.
            request.sendAsJson = true;
            Execute(request, callback);

        }

        public void CheckDeviceStatus(string VOIPDeviceId, string imsAccount, string imsPassword, string tcVersion,
            string appVersion, Action<DMSHTTPResponse<CheckDeviceStatusResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            // The account is URL-escaped for its own field, but the hash on the next line is
            // computed over the raw account. For example, account "a b" is sent as "a%20b", while
            // the hash covers "a b:" followed by the password.
            parameters.Add("imsAccount",Uri.EscapeDataString( imsAccount));
            parameters.Add("imsPassword", DMSHelper.HashStringSHA256(imsAccount + ":" + imsPassword));

            parameters.Add("tcVersion", tcVersion);
            parameters.Add("appVersion", appVersion);

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.CheckDeviceStatus, parameters);
            Execute(request, callback);

        }

        public void CheckRegisterStatus(string VOIPDeviceId, string authPassword, string MSISDN, string phoneNumberId,
            Action<DMSHTTPResponse<CheckRegisterStatusResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            // Unlike CheckDeviceStatus, only the password is hashed here, with no account prefix.
            parameters.Add("AuthPassword", DMSHelper.HashStringSHA256(authPassword));
            parameters.Add("MSISDN", Uri.EscapeDataString(MSISDN));
            parameters.Add("PhoneNumberId", Uri.EscapeDataString(phoneNumberId));

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.CheckRegisterStatus, parameters);
            Execute(request, callback);


        }

        public void CheckUnlinkDeviceStatus(string VOIPDeviceId, string sessionId,
            Action<DMSHTTPResponse<DMSResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            parameters.Add("dm_access_token", sessionId);

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.CheckUnlinkDeviceStatus, parameters);
            Execute(request, callback);


        }

        public void GetSpecialNumberList(string imsAccount, string imsPassword,
            Action<DMSHTTPResponse<SpecialNumberListResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            // When imsAccount is null the field is left out, but the hash is still computed.
            // String concatenation treats null as empty, so the hash covers ":" followed by the
            // password.
            if (imsAccount != null)
            {
                parameters.Add("imsAccount", Uri.EscapeDataString(imsAccount));
            }
            parameters.Add("imsPassword", DMSHelper.HashStringSHA256(imsAccount + ":" + imsPassword));

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.GetSpecialNumberList, parameters);
            Execute(request, callback);
        }

        public void GetTCFile(string language, string imsAccount, string imsPassword,
            Action<DMSHTTPResponse<DMSResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("Language", language);
            if (imsAccount != null)
            {
                parameters.Add("imsAccount", Uri.EscapeDataString(imsAccount));
            }
            parameters.Add("imsPassword", DMSHelper.HashStringSHA256(imsAccount + ":" + imsPassword));

            // GET puts every parameter in the query string, so sendAsJson has no effect here.
            // Execute also skips JSON decoding for this request type and leaves the raw body in
            // Response.
            var request = new DMSRequest(HTTPRequestType.GET, DMSRequestType.GetTCFile, parameters);
            request.sendAsJson = false;
            Execute(request, callback);

        }

        public void GetVoipServiceInfo(string VOIPDeviceId, string sessionId, string appVersion, string brand,
            string model, string osVersion,
            Action<DMSHTTPResponse<VoipServiceInfoResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            parameters.Add("dm_access_token", sessionId);
            // These values are URL-escaped before they go into the body, unlike the same fields in
            // BindFixedNumber, which are sent as JSON.
            parameters.Add("appVersion", Uri.EscapeDataString(appVersion));
            parameters.Add("Brand", Uri.EscapeDataString(brand));
            parameters.Add("Model", Uri.EscapeDataString(model));
            parameters.Add("osVersion", Uri.EscapeDataString(osVersion));


            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.VoipServiceInfo, parameters);
            Execute(request, callback);

        }

        /*
		 * Callback involves Json
		 * Input: JSON call quality for the VOIP DM        
		 */

        public void ReportQoSInformation(string VOIPDeviceId, string imsAccount, string imsPassword, string appVersion,
            string brand, string model, string osVersion,
            string tcVersion, string MSISDN, string phoneNumberId, CallQoSInformation callQoSInformation,
            Action<DMSHTTPResponse<DMSResponse>> callback)
        {
            // callQoSInformation is read below on the caller's thread, so a null argument throws
            // before any work is queued.
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            parameters.Add("imsAccount", imsAccount);
            parameters.Add("imsPassword", DMSHelper.HashStringSHA256(imsAccount + ":" + imsPassword));
            parameters.Add("appVersion", appVersion);
            parameters.Add("Brand", brand);
            parameters.Add("Model", model);
            parameters.Add("osVersion", osVersion);
            parameters.Add("tcVersion", tcVersion);
            parameters.Add("MSISDN", MSISDN);
            parameters.Add("PhoneNumberId", phoneNumberId);

            // The QoS metrics are flattened into top-level keys beside the device fields. Because
            // the body is JSON, nothing here is URL-escaped.
            parameters.Add("Destination", callQoSInformation.Destination);
            parameters.Add("Cause", callQoSInformation.Cause);
            parameters.Add("StartTime", callQoSInformation.StartTime);
            parameters.Add("EndTime", callQoSInformation.EndTime);
            parameters.Add("AnswerTime", callQoSInformation.AnswerTime);
            parameters.Add("HandoverTime", callQoSInformation.HandoverTime);
            parameters.Add("Duration", callQoSInformation.Duration);
            parameters.Add("Packetloss", callQoSInformation.Packetloss);
            parameters.Add("Delay", callQoSInformation.Delay);
            parameters.Add("Jitter", callQoSInformation.Jitter);
            parameters.Add("CallRating", callQoSInformation.CallRating);
            parameters.Add("WiFiSSID", callQoSInformation.WifiSSID);
            parameters.Add("WiFiStrength", callQoSInformation.WifiStrength);

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.ReportQoSInformation, parameters);
            request.sendAsJson = true;
            Execute(request, callback);


        }

        public void SendSMSCode(string VOIPDeviceId, string sessionId, string MSISDN, string phoneNumberId,
            Action<DMSHTTPResponse<DMSResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("VOIPDeviceId", VOIPDeviceId);
            parameters.Add("dm_access_token", sessionId);
            parameters.Add("MSISDN", Uri.EscapeDataString(MSISDN));
            parameters.Add("PhoneNumberId", Uri.EscapeDataString(phoneNumberId));

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.SendSmsCode, parameters);
            Execute(request, callback);

        }


        public void UnlinkDevice(string VOIPDeviceId, string sessionId, string appVersion, string brand, string model,
            string osVersion, string tcVersion,
            VOIPOrderInput voipOrderInput, Action<DMSHTTPResponse<DMSResponse>> callback)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dm_access_token", sessionId);
            parameters.Add("appVersion", appVersion);
            parameters.Add("Brand", brand);
            parameters.Add("Model", model);
            parameters.Add("osVersion", osVersion);
            parameters.Add("tcVersion", tcVersion);
            // The body has the same key set as BindFixedNumber, but smsCode is fixed instead of
            // supplied by the caller.
            parameters.Add("smsCode", "");
            parameters.Add("VOIPOrderInput", voipOrderInput);

            var request = new DMSRequest(HTTPRequestType.POST, DMSRequestType.UnlinkDevice, parameters);
            request.sendAsJson = true;
            Execute(request, callback);

        }

        /// <summary>
        /// Runs the request on the thread pool, so callback is invoked on a pool thread, not the
        /// caller's. The callback runs once after the try block, whichever status that block ends
        /// with. Errors while building the URL or body happen before the try and are not caught
        /// here.
        /// </summary>
        private void Execute<T>(DMSRequest request, Action<DMSHTTPResponse<T>> callback) where T : class, IDMSResponse
        {
            // always run on background thread 
            ThreadPool.QueueUserWorkItem(o =>
            {
                // format=json is always the first query argument. For GET, Language=en and
                // imsAccount=a give "?format=json&Language=en&imsAccount=a&imsPassword=<hash>".
                // Keys and values are inserted as given, so callers must already have escaped
                // them.
                var parameters = "?format=json";
                if (request.httpRequestType == HTTPRequestType.GET)
                {
                    parameters += "&" + string.Join("&",
                                      request.parameters.Select(kvp => String.Format("{0}={1}", kvp.Key, kvp.Value)));
                }

                var webRequest =
                    (HttpWebRequest)
                    WebRequest.Create(GalvorioDMSUrl + request.dmsRequestType.GetMethodName() + parameters);
                webRequest.Method = request.httpRequestType.ToString();
                webRequest.Timeout = Timeout;
                // A null Proxy sends the request directly instead of through the system proxy.
                webRequest.Proxy = null;
                byte[] byteArray = null;
                string postData = null;

                if (request.httpRequestType == HTTPRequestType.POST)
                {
                    if (request.sendAsJson)
                    {
                        webRequest.ContentType = "application/json";
                        postData = JsonConvert.SerializeObject(request.parameters);
                        byteArray = Encoding.UTF8.GetBytes(postData);
                    }
                    else
                    {
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        // Form bodies join key=value pairs with '&' without escaping, which is why
                        // several callers apply Uri.EscapeDataString to values first.
                        postData = string.Join("&", request.parameters.Select(kvp =>
                        {
                            return string.Format("{0}={1}", kvp.Key, kvp.Value);
                        }));
                    }
                    byteArray = Encoding.UTF8.GetBytes(postData);
                    // ContentLength is the UTF-8 byte count, not the character count; "é" counts
                    // as 2.
                    webRequest.ContentLength = byteArray.Length;
                }


                var result = new DMSHTTPResponse<T>();

                try
                {
                    if (request.httpRequestType == HTTPRequestType.POST)
                    {
                        // HttpWebRequest needs the body written before GetResponse, and disposing
                        // the stream finishes the upload.
                        using (var dataStream = webRequest.GetRequestStream())
                        {
                            dataStream.Write(byteArray, 0, byteArray.Length);
                        }
                    }

                    Logger.LogRequest(webRequest, postData);

                    using (var response = webRequest.GetResponse() as HttpWebResponse)
                    {
                        var json = "";
                        // GetResponse throws WebException for error statuses such as 404 or 500,
                        // so those reach the general catch. The else branch handles other non-200
                        // codes.
                        result.StatusCode = response.StatusCode;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            result.HttpStatus = ResponseStatus.SUCCESS;

                            using (var stream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                json = stream.ReadToEnd();
                                Logger.LogResponse(response, json);
                                result.Response = json;

                                // An empty body is thrown so that it lands in the general catch.
                                // HttpStatus then ends as EXCEPTION, while StatusCode and the
                                // empty Response stay set.
                                if (json == "")
                                {
                                    throw new Exception("The server returned an empty response");
                                }

                                T obj = null;
                                // GetTCFile replies are not JSON-decoded, so DMSResponse stays
                                // null and callers read the raw text from Response.
                                switch (request.dmsRequestType)
                                {
                                    case DMSRequestType.GetTCFile:
                                        break;
                                    default:
                                        obj = JsonConvert.DeserializeObject<T>(json);
                                        break;
                                }

                                result.DMSResponse = obj;
                            }
                        }
                        else
                        {
                            result.HttpStatus = ResponseStatus.FAIL;
                            Logger.LogResponse(response, json);
                        }
                    }
                }
                catch (WebException e1) when (e1.Status == WebExceptionStatus.Timeout)
                {
                    result.HttpStatus = ResponseStatus.TIMEOUT;
                    Logger.Writeline("Timeout during request.");
                }

                catch (Exception e)
                {
                    (e as WebException)?.Response?.Dispose();
                    result.HttpStatus = ResponseStatus.EXCEPTION;
                    Logger.Writeline("Exception during dms request: " + e.Message + "\n" + e.StackTrace);
                }

                // Receives whatever fields were set before any failure, so callers should check
                // HttpStatus before reading DMSResponse or Response.
                callback(result);
            });
        }
    }
}
