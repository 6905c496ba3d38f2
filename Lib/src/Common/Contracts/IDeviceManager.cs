/*
 * Synchronous boolean queries about SIM card, form factor and roaming state.
 */
namespace Lib.Common.Contracts
{
    public interface IDeviceManager
    {
        bool HasOperationalSimCard();
        bool IsTablet();
        bool IsRoaming();
    }
}
