/*
 * Provisioning response carrying a public field with the returned special numbers.
 */
using Lib.Common.DMS;
using Lib.Common.Enums;
using System.Collections.Generic;


namespace Lib.Common.Provisioning
{
    public class SpecialNumberResponse: DMSProvisioningResponse
    {
        public List<SpecialNumber> SpecialNumbers;
    }
}
