/*
 * SUCCESSFUL is 0, the default, so an unset status reads as success.
 */
namespace Lib.Common.Login
{
    public enum SSOLoginResponseStatus
    {
        SUCCESSFUL, INCORRECT_CREDENTIALS, GENERIC_ERROR, TIMEOUT
    }
}
