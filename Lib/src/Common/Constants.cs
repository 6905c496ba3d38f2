/*
 * Enumerations of states for upgrade checks, logging, network quality, login callbacks and number
 * resolution, plus a status-and-reason pair for login callbacks. Each enum takes implicit values
 * from zero in declaration order.
 */
namespace Lib.Common
{
    public enum UpgradeStatus
    {
        NO_NEW_VERSION,
        HAS_NEW_VERSION,
        SERVER_DISCONNECT,
        CHECKING,
        TIMEOUT,
        UNKNOWN
    }

    public enum LogStatus
    {
        SUCCESS,
        FAILED,
        TIMEOUT,
        UNKNOWN,
        NET_UNAVAILABLE
    }

    public enum NetworkQuality
    {
        /// <summary>
        /// Inserting a member renumbers every later one; UDP_BLOCKED is currently 6.
        /// </summary>
        NO_CONNECTION,
        BAD,
        MEDIOCRE,
        GOOD,
        UNKNOWN,
        NOT_CONNECTED,
        UDP_BLOCKED
    }

    public enum NumberColor
    {
        NORMAL,
        RED
    }

    public enum LoginCallbackStatus
    {
        CONNECTING,
        CONNECTED,
        DISCONNECTED
    }

    public enum LoginCallbackReason
    {
        /// <summary>
        /// NULL is 0, so a LoginCallbackReason field left unassigned reads as NULL rather than
        /// UNKNOWN.
        /// </summary>
        NULL,
        CONNECTING,
        DISCONNECTED,
        CONNCET_ERR,
        SERVER_BUSY,
        AUTH_FAILED,
        FAILED_RELOGIN,
        WRONG_LOCAL_TIME,
        NET_UNAVAILABLE,
        USER_CANCEL,
        DEACTED,
        SRV_FORCE_LOGOUT,
        ACCESSTOKEN_INVALID,
        ACCESSTOKEN_EXPIRED,
        APPKEY_INVALID,
        CONF_DISABLED,
        USER_SWITCHED,
        CONF_TMP_DISABLED,
        UNREG_USER,
        CONF_OTP_INVALID,
        CONF_DORMANT,
        CONF_ACTION_NEEDED,
        RMVED_USER,
        UNKNOWN
    }

    /// <summary>
    /// Declared as an interface, so implementations supply the storage for the settable
    /// status-and-reason pair.
    /// </summary>
    public interface LoginCallbackResult
    {
        LoginCallbackStatus Status { get; set; }
        LoginCallbackReason Reason { get; set; }
    }

    public enum UnregisteredResolutionActions
    {
        AttemptResolve,
        Fail,
        GenericsOnly
    }

    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution,
        Fail
    }
}
