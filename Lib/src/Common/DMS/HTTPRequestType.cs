/*
 * Internal by default, with GET as 0 and POST as 1.
 */
namespace Lib.Common.DMS
{
    enum HTTPRequestType
    {
        GET, POST
    }
}
