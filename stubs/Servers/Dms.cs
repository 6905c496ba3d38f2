// Stand-in for the operator's device-management (DMS) web API: {DMS URL}<method>?format=json, as DMSHTTPService calls it.
// Sessions come from the SSO and OAuth stand-ins; lines, linked devices and IMS credentials from the data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Stubs.Servers
{
    public class Dms
    {
        private class SmsCode
        {
            public string Code;
            public int WrongTries;
        }

        private class Order
        {
            public Line Line;
            public LinkedDevice Device;
            public string AuthPassword;
            public int Checks;
        }

        private readonly StubData data;
        private readonly string aesKey;
        private readonly string aesIv;
        /// <summary>
        /// Sessions, SMS codes and both kinds of order are held only in memory and are lost when
        /// the process ends; data.Save writes only StubData, so of the changes made here only the
        /// linked devices survive a restart.
        /// </summary>
        private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private readonly Dictionary<string, SmsCode> smsCodes = new Dictionary<string, SmsCode>();
        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly Dictionary<string, Line> unlinkOrders = new Dictionary<string, Line>();

        /// <summary>Each SMS sent: "MSISDN code", in order.</summary>
        public List<string> Sms { get; } = new List<string>();
        /// <summary>Each QoS report received (the JSON body).</summary>
        public List<JsonObject> QosReports { get; } = new List<JsonObject>();

        public Dms(StubData data, string aesKey, string aesIv)
        {
            this.data = data;
            this.aesKey = aesKey;
            this.aesIv = aesIv;
        }

        public string NewSession(Account account)
        {
            lock (this)
            {
                var id = RandomNumberGenerator.GetHexString(32, true);
                sessions[id] = account;
                return id;
            }
        }

        public Account FindUser(string user)
        {
            return data.Accounts.FirstOrDefault(a => a.User == user);
        }

        /// <summary>Runs one DMS method; args holds the form, query or flat JSON values, order the JSON VOIPOrderInput.</summary>
        public string Call(string method, Func<string, string> args, JsonNode order, JsonObject body)
        {
            lock (this)
            {
                switch (method)
                {
                    case "voipServiceInfo": return VoipServiceInfo(Session(args)).ToJsonString();
                    case "sendSMSCode": return SendSmsCode(Session(args), args).ToJsonString();
                    case "bindfixedNumber": return BindFixedNumber(Session(args), args("smsCode"), order).ToJsonString();
                    case "checkRegisterStatus": return CheckRegisterStatus(args).ToJsonString();
                    case "checkDeviceStatus": return CheckDeviceStatus(args).ToJsonString();
                    case "reportQoSInformation": return ReportQoS(args, body).ToJsonString();
                    case "unlinkDevice": return UnlinkDevice(Session(args), order).ToJsonString();
                    case "checkUnlinkDeviceStatus": return CheckUnlinkDeviceStatus(Session(args), args("VOIPDeviceId")).ToJsonString();
                    case "getSpecialNumberList": return SpecialNumberList(args).ToJsonString();
                    case "tc.file": return TermsFile(args);
                    default: return null;
                }
            }
        }

        private Account Session(Func<string, string> args)
        {
            Account account;
            return sessions.TryGetValue(args("dm_access_token") ?? "", out account) ? account : null;
        }

        private static JsonObject Ack(string errorCode)
        {
            var ack = new JsonObject
            {
                ["Result"] = errorCode == null ? "SUCCESS" : "FAILURE",
                ["ErrorCode"] = errorCode,
                ["ErrorDescription"] = errorCode
            };
            return new JsonObject { ["Acknowledgement"] = ack };
        }

        private static JsonObject Ack(string key, string value, string key2 = null, string value2 = null, string key3 = null, string value3 = null)
        {
            var reply = Ack(null);
            var ack = reply["Acknowledgement"].AsObject();
            ack[key] = value;
            if (key2 != null) ack[key2] = value2;
            if (key3 != null) ack[key3] = value3;
            return reply;
        }

        private static string Sha256(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        /// <summary>The line whose IMS account is given, when the hash of "account:password" matches.</summary>
        private Line ImsLine(Func<string, string> args)
        {
            var account = args("imsAccount");
            return data.Accounts.SelectMany(a => a.Lines)
                .FirstOrDefault(l => l.ImsAccount == account && Sha256(l.ImsAccount + ":" + l.ImsPassword) == args("imsPassword"));
        }

        private int Remaining(Line line)
        {
            return Math.Max(0, line.Allowed - line.Devices.Count - orders.Values.Count(o => o.Line == line && !line.Devices.Contains(o.Device)));
        }

        private JsonObject VoipServiceInfo(Account account)
        {
            if (account == null) return Ack("ERROR_CREDENTIALS");
            var list = new JsonArray();
            foreach (var line in account.Lines)
            {
                var services = new JsonArray();
                foreach (var device in line.Devices)
                {
                    services.Add(new JsonObject
                    {
                        ["VOIPService"] = new JsonObject
                        {
                            ["MSISDN"] = device.Msisdn,
                            ["VOIPDeviceInfo"] = new JsonObject
                            {
                                ["VOIPDeviceId"] = device.Id,
                                ["voipdeviceTypeName"] = new JsonObject { ["nonEmptyStringType"] = device.Name }
                            },
                            ["RelatedFixedLineInfo"] = new JsonObject { ["PhoneNumberId"] = line.PhoneNumberId },
                            ["CreationInfo"] = new JsonObject { ["Timestamp"] = device.CreatedAt },
                            ["ModificationInfo"] = new JsonObject { ["Timestamp"] = device.ModifiedAt }
                        }
                    });
                }
                list.Add(new JsonObject
                {
                    ["VOIPServiceEligibilityInfo"] = new JsonObject
                    {
                        ["VOIPServiceEligibilityOnFixedLineInfo"] = new JsonObject
                        {
                            ["PhoneNumberId"] = line.PhoneNumberId,
                            ["PhoneNumberIsVOIPEligible"] = line.Allowed > 0,
                            ["AllowedVOIPServicesSummary"] = new JsonObject
                            {
                                ["NumberOfVOIPServicesAllowed"] = line.Allowed,
                                ["NumberOfVOIPServicesRemaining"] = Remaining(line)
                            }
                        },
                        ["VOIPServices"] = services
                    }
                });
            }
            var reply = Ack(null);
            reply["VOIPServiceEligibilityInfoList"] = list;
            return reply;
        }

        private JsonObject SendSmsCode(Account account, Func<string, string> args)
        {
            if (account == null || !account.Lines.Any(l => l.PhoneNumberId == args("PhoneNumberId"))) return Ack("ERROR_CREDENTIALS");
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            smsCodes[args("VOIPDeviceId") ?? ""] = new SmsCode { Code = code };
            // No message is delivered. The code is only added to Sms and printed to standard
            // output, where a test or the person running the servers can read it.
            Sms.Add(args("MSISDN") + " " + code);
            Console.WriteLine("SMS to " + args("MSISDN") + ": your code is " + code);
            return Ack(null);
        }

        private JsonObject BindFixedNumber(Account account, string smsCode, JsonNode order)
        {
            var modification = order?["VOIPServiceProvisioningInput"]?["VOIPServiceModification"];
            var deviceId = (string)modification?["VOIPDeviceModification"]?["VOIPDeviceId"] ?? "";
            var line = account?.Lines.FirstOrDefault(l => l.PhoneNumberId == (string)modification?["RelatedFixedLineModification"]?["PhoneNumberId"]);
            if (line == null) return Ack("ERROR_CREDENTIALS");

            // Three wrong codes use the code up; a new one must be requested.
            SmsCode sent;
            if (!smsCodes.TryGetValue(deviceId, out sent)) return Ack("WRONG_CODE");
            if (sent.WrongTries >= 3) return Ack("MAX_ATTEMPTS");
            if (sent.Code != smsCode)
            {
                sent.WrongTries++;
                return Ack("WRONG_CODE");
            }

            if (line.Devices.Any(d => d.Id == deviceId)) return Ack("ERRVOIP_DEVICE_ALREADY_ADDED");
            if (orders.ContainsKey(deviceId)) return Ack("ERRVOIP_PENDING_ORDER");
            if (Remaining(line) == 0) return Ack("MAX_DEVICES");

            smsCodes.Remove(deviceId);
            var device = new LinkedDevice
            {
                Id = deviceId,
                Name = (string)modification["VOIPDeviceModification"]["VOIPDeviceTypeName"],
                Msisdn = (string)modification["MSISDN"],
                CreatedAt = DateTime.UtcNow,
                ModifiedAt = DateTime.UtcNow
            };
            var newOrder = new Order { Line = line, Device = device, AuthPassword = RandomNumberGenerator.GetHexString(16) };
            orders[deviceId] = newOrder;
            return Ack("AuthPassword", newOrder.AuthPassword);
        }

        /// <summary>The order is PENDING at the first check and ACTIVE (device linked) from the second on.</summary>
        private JsonObject CheckRegisterStatus(Func<string, string> args)
        {
            Order order;
            if (!orders.TryGetValue(args("VOIPDeviceId") ?? "", out order) || Sha256(order.AuthPassword) != args("AuthPassword"))
            {
                return Ack("ERROR_CREDENTIALS");
            }
            if (order.Checks++ == 0) return Ack("Status", "PENDING");
            if (!order.Line.Devices.Contains(order.Device))
            {
                order.Line.Devices.Add(order.Device);
                data.Save();
            }
            return Ack("Status", "ACTIVE", "imsAccount", order.Line.ImsAccount, "imsPassword", Encrypt(order.Line.ImsPassword));
        }

        /// <summary>AES-256-CBC, PKCS7, base64, with the deployment's key and IV as UTF-8 bytes.</summary>
        private string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(aesKey);
                aes.IV = Encoding.UTF8.GetBytes(aesIv);
                var plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7));
            }
        }

        private JsonObject CheckDeviceStatus(Func<string, string> args)
        {
            var line = ImsLine(args);
            if (line == null) return Ack("ERROR_CREDENTIALS");
            return Ack("Status", line.Devices.Any(d => d.Id == args("VOIPDeviceId")) ? "ACTIVE" : "SUSPEND");
        }

        private JsonObject ReportQoS(Func<string, string> args, JsonObject body)
        {
            if (ImsLine(args) == null) return Ack("ERROR_CREDENTIALS");
            QosReports.Add(body);
            return Ack(null);
        }

        private JsonObject UnlinkDevice(Account account, JsonNode order)
        {
            var modification = order?["VOIPServiceProvisioningInput"]?["VOIPServiceModification"];
            var line = account?.Lines.FirstOrDefault(l => l.PhoneNumberId == (string)modification?["RelatedFixedLineModification"]?["PhoneNumberId"]);
            if (line == null) return Ack("ERROR_CREDENTIALS");
            var deviceId = (string)modification["VOIPDeviceModification"]?["VOIPDeviceId"];
            if ((string)order["VOIPOrderAction"] != "DEACTIVATE_VOIP_SERVICE" || !line.Devices.Any(d => d.Id == deviceId))
            {
                return Ack("ERRVOIP_DEVICE_NOT_FOUND");
            }
            unlinkOrders[deviceId] = line;
            return Ack(null);
        }

        private JsonObject CheckUnlinkDeviceStatus(Account account, string deviceId)
        {
            Line line;
            if (account == null) return Ack("ERROR_CREDENTIALS");
            if (!unlinkOrders.TryGetValue(deviceId ?? "", out line)) return Ack("ERRVOIP_NO_ORDER");
            unlinkOrders.Remove(deviceId);
            line.Devices.RemoveAll(d => d.Id == deviceId);
            orders.Remove(deviceId);
            data.Save();
            return Ack(null);
        }

        private JsonObject SpecialNumberList(Func<string, string> args)
        {
            if (ImsLine(args) == null) return Ack("ERROR_CREDENTIALS");
            var reply = Ack(null);
            reply["SpecialNumList"] = data.SpecialNumbers["list"]?.DeepClone() ?? new JsonArray();
            return reply;
        }

        /// <summary>The terms text in the language asked for; null (404) for a language or credentials not known.</summary>
        private string TermsFile(Func<string, string> args)
        {
            if (ImsLine(args) == null) return null;
            return (string)data.Terms[args("Language") ?? ""];
        }
    }
}
