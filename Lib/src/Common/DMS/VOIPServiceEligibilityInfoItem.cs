/*
 * Nested JSON shapes for a VoIP eligibility reply. Each list item describes one fixed line: its
 * number id, whether it is eligible, and how many services it allows and has remaining. It also
 * lists the VoIP services already tied to that line, each with device, fixed-line, creation and
 * modification details. These classes are plain public fields with no logic.
 */
using System.Collections.Generic;

namespace Lib.Common.DMS
{
    public class VoipServiceInfoResponse : DMSResponse
    {
        public List<VOIPServiceEligibilityInfoItem> VOIPServiceEligibilityInfoList;
    }

    public class VOIPServiceEligibilityInfoItem
    {
        public VOIPServiceEligibilityInfo VOIPServiceEligibilityInfo;
    }

    public class VOIPServiceEligibilityInfo
    {
        public VOIPServiceEligibilityOnFixedLineInfo VOIPServiceEligibilityOnFixedLineInfo;
        public List<VOIPServiceItem> VOIPServices;
    }

    public class VOIPServiceEligibilityOnFixedLineInfo
    {
        public string PhoneNumberId;
        public bool IsFreeCallingToMobileEnabled;
        public bool PhoneNumberIsVOIPEligible;
        public string VOIPServiceSpecificationName;
        public AllowedVOIPServicesSummary AllowedVOIPServicesSummary;
    }

    public class AllowedVOIPServicesSummary
    {
        /// <summary>
        /// Total services the line allows, and how many of those are still unused.
        /// </summary>
        public int NumberOfVOIPServicesAllowed;
        public int NumberOfVOIPServicesRemaining;
    }

    public class VOIPServiceItem
    {
        public VOIPService VOIPService;
    }

    public class VOIPService
    {
        public int VOIPServiceId;
        public string MSISDN;
        public VOIPDeviceInfo VOIPDeviceInfo;
        public RelatedFixedLineInfo RelatedFixedLineInfo;
        public CreationInfo CreationInfo;
        /// <summary>
        /// Modification details reuse the CreationInfo shape of user and timestamp.
        /// </summary>
        public CreationInfo ModificationInfo;
    }

    public class VOIPDeviceInfo
    {
        public string VOIPDeviceId;
        public string VOIPDeviceName;
        public VOIPDeviceTypeName voipdeviceTypeName;
    }

    public class RelatedFixedLineInfo
    {
        public string PhoneNumberId;
    }

    public class CreationInfo
    {
        public string User;
        public System.DateTime Timestamp;
    }

    public class VOIPDeviceTypeName
    {
        public string nonEmptyStringType;
    
    }
}
