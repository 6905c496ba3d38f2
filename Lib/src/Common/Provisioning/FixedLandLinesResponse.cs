using System.Collections.Generic;

namespace Lib.Common.Provisioning
{
    /// <summary>
    /// Fixed land lines response. Encapsulates the relevant information of a land line response
    /// </summary>
    public class FixedLandLinesResponse : DMSProvisioningResponse
    {
        /// <summary>
        /// Read by the service without a null check, so a response with OK status must set this
        /// list.
        /// </summary>
        public List<FixedLandLine> FixedLandLines { get; set; }
    }
}
