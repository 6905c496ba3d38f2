/*
 * Logs in with username and password; the outcome arrives only through the callback.
 */
using System;

namespace Lib.Common.Login
{
    public interface ISSOLoginService
    {
        void Login(string username, string password, Action<SSOLoginResponse> callback);
    }
}
