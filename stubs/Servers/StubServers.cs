// Stand-in for the operator's servers, all on 127.0.0.1: one web server (http and https, the same paths on both)
// for the DMS API, OAuth sign-in, SSO sign-on and connectivity checks, plus a STUN responder on UDP.
// Tests start it in-process with port 0 and point Lib.Common.Settings.Constants at Settings().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    public class StubServers : IDisposable
    {
        public const string DmsPath = "/comserver/API/V1/AppServices.svc/";
        /// <summary>The certificate for 127.0.0.1 that stubs/Servers/trust-cert.sh makes and the machine trusts.</summary>
        public static string CertFile = Environment.GetEnvironmentVariable("STUB_CERT") ?? "/usr/local/share/ca-certificates/stub-servers-127.0.0.1.crt";
        public static string KeyFile = Environment.GetEnvironmentVariable("STUB_CERT_KEY") ?? "/etc/ssl/private/stub-servers-127.0.0.1.key";

        private WebApplication web;
        private Stun stun;
        private readonly string aesKey;
        private readonly string aesIv;

        public Dms Dms { get; }
        public SignIn SignIn { get; }
        public string HttpUrl { get; private set; }
        public string HttpsUrl { get; private set; }
        public int StunPort { get { return stun.Port; } }

        /// <summary>stateFile, when given, keeps the linked devices from one run to the next.</summary>
        public StubServers(string dataFile, string aesKey, string aesIv, string stateFile = null)
        {
            this.aesKey = aesKey;
            this.aesIv = aesIv;
            Dms = new Dms(StubData.Load(dataFile, stateFile), aesKey, aesIv);
            SignIn = new SignIn(Dms);
        }

        /// <summary>Port 0 takes a free port.</summary>
        public void Start(int httpPort, int httpsPort, int stunPort)
        {
            var certificate = X509Certificate2.CreateFromPemFile(CertFile, KeyFile);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, httpPort);
                k.Listen(IPAddress.Loopback, httpsPort, o => o.UseHttps(certificate));
            });
            web = builder.Build();
            web.Run(Handle);
            web.StartAsync().GetAwaiter().GetResult();
            var addresses = web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            HttpUrl = addresses.First(a => a.StartsWith("http:"));
            HttpsUrl = addresses.First(a => a.StartsWith("https:"));
            stun = new Stun(stunPort);
        }

        /// <summary>The settings (Lib.Common.Settings.Constants field = environment variable name) that point the app here.</summary>
        public Dictionary<string, string> Settings()
        {
            return new Dictionary<string, string>
            {
                ["GalvorioDMSUrl"] = HttpsUrl + DmsPath,
                ["AuthorizeUrl"] = HttpsUrl + SignIn.AuthorizePath,
                ["OAuthPublicKey"] = SignIn.PublicKeyPem,
                ["AlnotiaSSOUrl"] = HttpsUrl + SignIn.SsoPath,
                ["UrlToPing"] = HttpUrl + "/",
                ["CaptivePortalTestUrl"] = HttpUrl + "/generate_204",
                ["STUNServerSite1"] = "127.0.0.1",
                ["STUNServerSite2"] = "localhost",
                ["STUNServerPort"] = StunPort.ToString(),
                ["GalvorioAESKeyString"] = aesKey,
                ["GalvorioAESIVString"] = aesIv
            };
        }

        private async Task Handle(HttpContext ctx)
        {
            var path = ctx.Request.Path.Value ?? "";
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            string reply;
            if (path == "/")
            {
                reply = "OK";
            }
            else if (path == "/generate_204")
            {
                ctx.Response.StatusCode = 204;
                reply = "";
            }
            else if (path == SignIn.AuthorizePath)
            {
                reply = SignIn.Authorize(ctx, form);
            }
            else if (path == SignIn.TokenPath)
            {
                reply = SignIn.Token(ctx);
            }
            else if (path == SignIn.SsoPath && form != null)
            {
                reply = SignIn.Sso(ctx, form);
            }
            else if (path.StartsWith(DmsPath))
            {
                JsonObject json = null;
                if (ctx.Request.ContentType?.StartsWith("application/json") == true)
                {
                    json = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync())?.AsObject();
                }
                Func<string, string> args = key => form != null ? (string)form[key]
                    : json != null ? json[key]?.ToString() : (string)ctx.Request.Query[key];
                reply = Dms.Call(path.Substring(DmsPath.Length), args, json?["VOIPOrderInput"], json);
                ctx.Response.ContentType = path.EndsWith("tc.file") ? "text/plain; charset=utf-8" : "application/json";
            }
            else
            {
                reply = null;
            }
            if (reply == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            await ctx.Response.WriteAsync(reply);
        }

        /// <summary>Blocks until Ctrl+C or SIGTERM.</summary>
        public void WaitForShutdown()
        {
            web.WaitForShutdown();
        }

        public void Dispose()
        {
            web?.StopAsync().GetAwaiter().GetResult();
            stun?.Dispose();
        }
    }
}
