/*
 * Fake SSO login that ignores the credentials. After about one second on a thread-pool thread it
 * returns the status chosen in MockBehavior, with a fixed error code and session id.
 */
using System;
using System.Threading;
using Lib.Common.Enums;
using Lib.Common.Login;
using Lib.Common.Provisioning;

namespace Lib.Common.Mock
{
    public class MockSSOLoginService : ISSOLoginService
    {
        public void Login(string username, string password, Action<SSOLoginResponse> callback)
        {
            // MockBehavior is read when Login is called, before the delay.
            var response = new SSOLoginResponse
            {
                Status = MockBehavior.SSOLoginResponseStatus,
                ErrorCode = 1234,
                SessionID = "aisqodjqsiodj"
            };

            ThreadPool.QueueUserWorkItem(x => {
                Thread.Sleep(1000);
                callback(response);
            });
        }

    }
}
