/*
 * Connects the upgrade service to Android broadcasts. One callback receiver is created and given
 * HandleUpgradeResult, then registered with the local broadcast manager for both the check-result
 * and new-version actions. Because the registration is local, only broadcasts sent inside this app
 * reach it.
 */
using Android.Content;
using Android.Support.V4.Content;
using Lib.Common;

namespace Lib.Droid
{
    public class AndroidUpgradeService : UpgradeService
    {
        private AndroidUpgradeCallbackReceiver upgradeCallbackReceiver;

        protected override void RegisterReceivers()
        {
            upgradeCallbackReceiver = new AndroidUpgradeCallbackReceiver();
            upgradeCallbackReceiver.AddCallback(HandleUpgradeResult);
            // The same receiver instance serves both actions and tells them apart by the intent
            // action.
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(upgradeCallbackReceiver,
                new IntentFilter("com.galvorio.rcs.upgrade.CHECK_RESULT"));
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(upgradeCallbackReceiver,
                new IntentFilter("com.galvorio.rcs.upgrade.NEW_VERSION"));
        }
    }
}
