/*
 * OK aliases SUCCESS at 0; FAIL follows as 1 and ERROR ends at 4.
 */
namespace Lib.Common.Enums
{
    public enum ResponseStatus
    {
        SUCCESS,
        OK = SUCCESS,
        FAIL,
        TIMEOUT,
        EXCEPTION,
        ERROR
    }
}
