/*
 * Test double for upgrade checking. After a two-second pause on a thread-pool thread, it
 * broadcasts one of two intents, chosen by MockBehavior.UpdateAvailable: a NEW_VERSION intent
 * carrying mock upgrade info, or a CHECK_RESULT intent with result 0. It clears checkingUpgrade
 * when done.
 */
using System;
using System.Security.Cryptography;
using Android.Content;
using Lib.Common;
using Lib.Droid;

namespace Lib.Common
{
    public class AndroidMockGalvorioSDK : MockGalvorioSDK
    {
        public override void CheckUpgrade() {
            // Built before the worker starts, so UpdateUrl and ForceUpdate are read at call time,
            // while UpdateAvailable is read after the delay.
            MockUpgradeInfo info = new MockUpgradeInfo("a", MockBehavior.UpdateUrl, "c", "d", "e", Convert.ToInt32(MockBehavior.ForceUpdate), "f");

            // simulate check thread logic
            checkingUpgrade = true;

            System.Threading.ThreadPool.QueueUserWorkItem((state) =>
            {
                System.Threading.Thread.Sleep(2000);

                if (MockBehavior.UpdateAvailable)
                {
                    Intent intent = new Intent();
                    intent.SetAction("com.galvorio.rcs.upgrade.NEW_VERSION");
                    intent.PutExtra("upgrade_info", info);
                    Logger.Writeline($"Sending intent {intent.Action}");
                    Android.App.Application.Context.SendBroadcast(intent);
                } else {
                    Intent intent = new Intent();
                    intent.SetAction("com.galvorio.rcs.upgrade.CHECK_RESULT");
                    intent.PutExtra("check_result", 0);
                    Logger.Writeline($"Sending intent {intent.Action}");
                    Android.App.Application.Context.SendBroadcast(intent);
                }

                checkingUpgrade = false;
            });
        }
    }
}
