/*
 * A login result whose defaults, CONNECTED with reason NULL, are what MockGalvorioSDK.Login
 * reports; Logout overwrites both fields before sending it.
 */
namespace Lib.Common
{
    public class MockLoginCallbackResult : LoginCallbackResult
    {
        public LoginCallbackStatus Status { get; set; }

        public LoginCallbackReason Reason { get; set; }

        public MockLoginCallbackResult()
        {
            Status = LoginCallbackStatus.CONNECTED;
            Reason = LoginCallbackReason.NULL;
        }
    }
}
