/*
 * Runs Android install tasks, which here means adding the handover contact through a contacts
 * provider resolved at construction.
 */
using Lib.Common;

namespace Lib.Droid
{
    public class AndroidInstallService : IInstallService
    {
        IContactsProvider contactsProvider;

        public AndroidInstallService()
        {
            contactsProvider = IoC.Current.Resolve<IContactsProvider>();
        }

        public void RunInstallationTasks()
        {
            contactsProvider.AddHandOverContact();
        }
    }
}
