/*
 * Contract with one method that checks the app's upgrade status.
 */
namespace Lib.Common
{
    public interface IUpgradeService
    {
        void CheckUpgradeStatus();
    }
}
