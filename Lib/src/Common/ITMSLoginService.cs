/*
 * Contract for SDK login state: login, logout (optionally staying logged out) and foreground or
 * background notices.
 */
namespace Lib.Common
{
    public interface ITMSLoginService
    {
        LoginCallbackStatus SDKLoginStatus { get; }
        void EnteredBackground();
        void EnteredForeground();
        void Logout(bool stayLoggedOut = true);
        void SDKLogin();
    }
}
