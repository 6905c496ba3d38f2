/*
 * Wraps a parsed DMS reply of type T with its HTTP status code, a ResponseStatus and the raw
 * response text.
 */
using System.Net;
using Lib.Common.Enums;

namespace Lib.Common.DMS
{
    public class DMSHTTPResponse<T> where T : IDMSResponse
    {
        public T DMSResponse { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public ResponseStatus HttpStatus { get; set; }
        public string Response { get; set; }
    }
}
