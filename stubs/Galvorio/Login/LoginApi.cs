// Stand-in for the VoIP SDK's com.galvorio.rcs.login.LoginApi, UserInfo and LoginCfg: registers with the IMS network
// stand-in an account of the data file ("accounts[].lines[]" imsAccount/imsPassword) and tells the login status by the
// local broadcast com.galvorio.rcs.login.STATUS_CHANGED (new_status 1 connected, 2 disconnected, 3 connecting;
// reason -1 none, 0 auth failed).
using Android.Content;
using GalvorioStub;

namespace Com.Galvorio.Rcs.Login
{
    public class UserInfo : global::Java.Lang.Object
    {
        public string CountryCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class LoginCfg : global::Java.Lang.Object
    {
        public bool IsAutoLogin { get; set; }
        public bool IsRememberPassword { get; set; }
    }

    public static class LoginApi
    {
        static readonly object loginLock = new object();
        static int status = 2;

        public static void SetConfig(int key, int scope, string value)
        {
            lock (Sdk.LoginConfig)
            {
                Sdk.LoginConfig[key] = value;
            }
        }

        public static void Login(UserInfo user, LoginCfg config)
        {
            // The IMS identity is the country code and the number; the data file may hold either form.
            string account = user.CountryCode + user.Username;
            bool registers = Sdk.Registers(account, user.Password) || Sdk.Registers(user.Username, user.Password);
            Sdk.Post(0, () => Change(3, -1, null));
            Sdk.Post(Sdk.LoginDelay, () =>
            {
                lock (loginLock)
                {
                    if (status == 3)
                    {
                        Change(registers ? 1 : 2, registers ? -1 : 0, registers ? account : null);
                    }
                }
            });
        }

        public static void Logout()
        {
            Sdk.Post(0, () =>
            {
                lock (loginLock)
                {
                    if (status != 2)
                    {
                        Change(2, -1, null);
                    }
                }
            });
        }

        static void Change(int newStatus, int reason, string account)
        {
            lock (loginLock)
            {
                status = newStatus;
                Sdk.LoggedInAccount = account;
            }
            var intent = new Intent("com.galvorio.rcs.login.STATUS_CHANGED");
            intent.PutExtra("new_status", newStatus);
            intent.PutExtra("reason", reason);
            Sdk.Broadcast(intent);
        }
    }
}
