/*
 * Describes one DMS call: the HTTP verb, the request type, named parameters, and whether they are
 * sent as JSON.
 */
using System.Collections.Generic;

namespace Lib.Common.DMS
{
    internal class DMSRequest
    {
        public HTTPRequestType httpRequestType { get; set; }
        public DMSRequestType dmsRequestType { get; set; }
        public Dictionary<string, object> parameters { get; set; }
        public bool sendAsJson;

        public DMSRequest(HTTPRequestType httpRequestType, DMSRequestType dmsRequestType, Dictionary<string, object> parameters = null)
        {
            this.httpRequestType = httpRequestType;
            this.dmsRequestType = dmsRequestType;
            // A null parameter map becomes an empty one, so callers can add entries without a null
            // check.
            this.parameters = parameters == null ? new Dictionary<string, object>() : parameters;
        }
    }
}
