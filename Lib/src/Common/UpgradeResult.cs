/*
 * Carries the outcome of an upgrade check: status, the new-version and forced flags, and the
 * download link.
 */
namespace Lib.Common
{
    public class UpgradeResult
    {
        public UpgradeStatus Status { get; set; }
        public bool NewVersionAvailable { get; set; }
        public bool ForceUpgrade { get; set; }
        public string UpgradeUrl { get; set; }
    }
}
