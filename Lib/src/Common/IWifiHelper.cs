/*
 * Exposes the current Wi-Fi network name and signal strength as read-only values.
 */
namespace Lib.Common
{
    public interface IWifiHelper
    {
        string CurrentSSID { get; }
        int CurrentWifiStrength { get; }
    }
}
