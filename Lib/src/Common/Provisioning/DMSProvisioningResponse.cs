/*
 * Base result of DMS provisioning calls. Handlers read Status and ErrorCode, while the HTTP status
 * code and error description can only be set, not read.
 */
using Lib.Common.Enums;
using System.Net;


namespace Lib.Common.Provisioning
{
    public class DMSProvisioningResponse
    {
        private HttpStatusCode statusCode;
        private string errorDescription;

        public ResponseStatus Status { get; set; }

        public HttpStatusCode StatusCode { set => this.statusCode = value; }

        public string ErrorDescription { set => this.errorDescription = value; }

        public string ErrorCode { get; set; }
    }
}
