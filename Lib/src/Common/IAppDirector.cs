/*
 * Contract for app start-up, foreground and background changes, showing the main screen and a
 * Wi-Fi check.
 */
namespace Lib.Common
{
    public interface IAppDirector
    {
        void StartApp();
        void FinishLaunchingApp();

        void EnteredForeground();

        void EnteredBackground();

        void ShowMainScreen();
        void CheckForceWifi();
    }
}
