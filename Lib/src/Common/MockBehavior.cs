/*
 * Holds process-wide values that can be set at run time and that other code reads to decide its
 * answers. MockGalvorioSDK reads SipCause when a call ends, LogStatusResponse when logs are
 * uploaded and TermsAndConditionsVersion when asked for the terms version. Because every member is
 * static, a value set once applies to every reader until it is changed.
 */
using Lib.Common.Enums;
using Lib.Common.Login;

namespace Lib.Common
{
    public static class MockBehavior
    {
        public static SSOLoginResponseStatus SSOLoginResponseStatus { get; set; }

        public static Flow Flow { get; set; }

        public static DMSImplementation DMSImplementation { get; set; }

        public static ResponseStatus LinkDeviceResponseStatus { get; set; }

        public static LogStatus LogStatusResponse { get; set; }

        public static string TermsAndConditionsVersion { get; set; }

        public static bool HasFreePhoneEurope { get; set; }

        public static NetworkQuality StunCheckQuality { get; set; }

        public static int SipCause { get; set; }

        public static string LinkDeviceResponseErrorCode { get; set; }

        public static bool UpdateAvailable { get; set; }

        public static bool ForceUpdate { get; set; }

        public static string UpdateUrl { get; set; }
    }
}
