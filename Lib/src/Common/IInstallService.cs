/*
 * Contract with a single method that runs installation tasks.
 */
namespace Lib.Common
{
    public interface IInstallService
    {
        void RunInstallationTasks();
    }
}
