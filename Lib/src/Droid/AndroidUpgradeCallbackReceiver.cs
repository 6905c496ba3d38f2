/*
 * Turns upgrade-check broadcasts into UpgradeResult values and hands them to the registered
 * callbacks. The CHECK_RESULT action carries a numeric code, which becomes a status with no new
 * version. Any other action is read as carrying an UpgradeInfo object, which marks a new version
 * with its URL and force flag. Each broadcast posts exactly one result, starting from UNKNOWN.
 * MockUpgradeInfo passes its seven values to UpgradeInfo and logs the fields.
 */
using System;
using Android.Content;
using Com.Galvorio.Rcs.Upgrade;
using Lib.Common;

namespace Lib.Droid
{
    public class AndroidUpgradeCallbackReceiver : AndroidCallbackReceiver<UpgradeResult>
    {

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.Writeline("Received intent " + intent.Action);
            UpgradeResult result = new UpgradeResult();
            result.Status = UpgradeStatus.UNKNOWN;
            if (intent.Action == "com.galvorio.rcs.upgrade.CHECK_RESULT")
            {
                // A missing extra reads as -1, which matches no case, so the status stays UNKNOWN.
                int checkResult = intent.GetIntExtra("check_result", -1);

                switch (checkResult)
                {
                    case 0:
                        result.Status = UpgradeStatus.NO_NEW_VERSION;
                        break;
                    case 1:
                        result.Status = UpgradeStatus.TIMEOUT;
                        break;
                    case 255:
                        result.Status = UpgradeStatus.UNKNOWN;
                        break;
                    default:
                        break;
                }
                // A check result never offers an upgrade, whatever its code.
                result.NewVersionAvailable = false;
                result.ForceUpgrade = false;
            }
            else
            {
                // Every action other than CHECK_RESULT, such as the NEW_VERSION action registered
                // in the service, goes down this path.
                UpgradeInfo upgradeInfo = (UpgradeInfo)intent.GetSerializableExtra("upgrade_info");
                // With no upgrade_info extra, the result is still posted with status UNKNOWN and
                // only the defaults set.
                if (upgradeInfo != null)
                {
                    result.NewVersionAvailable = true;
                    result.Status = UpgradeStatus.HAS_NEW_VERSION;
                    result.UpgradeUrl = upgradeInfo.UrlStr;
                    // Only a flag of exactly 1 forces the upgrade; 0 or any other value leaves it
                    // optional.
                    result.ForceUpgrade = upgradeInfo.ForceUpgradeFlag == 1;
                }
            }
            // Runs on both paths, so every broadcast yields one callback call.
            PostCallbacks(result);
        }
    }

    internal class MockUpgradeInfo : UpgradeInfo
    {
        public MockUpgradeInfo(string p0, string p1, string p2, string p3, string p4, int p5, string p6) : base(p0, p1, p2, p3, p4, p5, p6)
        {
            Logger.Writeline("MockUpgradeInfo created");
            Logger.Writeline("NewVersion: " + NewVersion);
            Logger.Writeline("NewVersionDesc: " + NewVersionDesc);
            Logger.Writeline("ForceUpgradeFlag: " + ForceUpgradeFlag);
            Logger.Writeline("UrlMd5: " + UrlMd5);
            Logger.Writeline("UrlStr: " + UrlStr);
            Logger.Writeline("Url2Md5: " + Url2Md5);
            Logger.Writeline("Url2Str: " + Url2Str);
        }
    }
}
