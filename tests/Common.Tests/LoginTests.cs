/*
 * Tests sign-on against a throwaway loopback HTTP server, and the login-callback list of the mock
 * SDK. SignOn points the SSO URL constant at a listener on a free port. It answers one request on
 * a pool thread with the given headers, then blocks until the login callback fires. Each call
 * therefore goes through the real HTTP client path.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lib.Common;
using Lib.Common.Login;
using Lib.Common.Settings;
using Xunit;

namespace Common.Tests
{
    public class LoginTests
    {
        /// <summary>Signs on against a one-shot server that answers 200 with the given SSO headers.</summary>
        private static SSOLoginResponse SignOn(params string[] headers)
        {
            // Port 0 lets the OS pick a free port, which is then read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Constants.AlnotiaSSOUrl = "http://127.0.0.1:" + port + "/sso/ext/signon.do";
            ThreadPool.QueueUserWorkItem(_ =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    // Reads up to 8192 bytes of the request and discards them before replying.
                    stream.Read(new byte[8192], 0, 8192);
                    var reply = "HTTP/1.1 200 OK\r\n" + string.Concat(Array.ConvertAll(headers, h => h + "\r\n")) + "Content-Length: 0\r\nConnection: close\r\n\r\n";
                    stream.Write(System.Text.Encoding.ASCII.GetBytes(reply));
                }
                listener.Stop();
            });
            var done = new ManualResetEventSlim();
            SSOLoginResponse result = null;
            new SSOLoginService().Login("bart", "pass", r => { result = r; done.Set(); });
            // Fails the test after 10 s if the callback never fires, rather than hanging.
            Assert.True(done.Wait(10000));
            return result;
        }

        [Fact]
        public void SignOnWithoutAKnownResultOrErrorCodeIsAnError()
        {
            Assert.Equal(SSOLoginResponseStatus.SUCCESSFUL, SignOn("X-Alnotia-SSO-ResultCode: OK", "X-Alnotia-SSO-SessionID: s1").Status);
            Assert.Equal(SSOLoginResponseStatus.GENERIC_ERROR, SignOn().Status);
            Assert.Equal(SSOLoginResponseStatus.GENERIC_ERROR, SignOn("X-Alnotia-SSO-ResultCode: ERROR", "X-Alnotia-SSO-ErrorCode: sso.other").Status);
        }

        [Fact]
        public void LoginCallbackMayReplaceItselfDuringLogout()
        {
            var sdk = new MockGalvorioSDK();
            var calls = new CountdownEvent(2);
            Action<LoginCallbackResult> once = null;
            // During Logout this first callback unregisters itself and registers a new one. The
            // countdown of two reaches zero only if the other original callback still runs despite
            // that change to the list.
            once = r => { sdk.UnregisterLoginCallback(once); sdk.RegisterLoginCallback(r2 => { }); calls.Signal(); };
            sdk.RegisterLoginCallback(once);
            sdk.RegisterLoginCallback(r => calls.Signal());

            sdk.Logout();

            Assert.True(calls.Wait(10000));
        }
    }
}
