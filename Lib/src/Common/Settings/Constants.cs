/*
 * Holds application-wide settings as public static fields: keys for the local configuration store,
 * server and STUN endpoints, paths in the device-management configuration tree, AES strings, and
 * help, password and privacy links for each language suffix. Fields built with Env take the
 * environment variable of the same name when it is set and otherwise keep the default shown. All
 * other fields are fixed. Every value is computed once, when the class is first touched. The
 * fields are not readonly, so code can reassign them at runtime, and a class that copied a value
 * earlier keeps its old copy.
 */
namespace Lib.Common.Settings
{
    public class Constants
    {
        /// <summary>
        /// These five are keys into the configuration store, not values. SettingsManager uses
        /// DisplayMyNumber, EvaluateCallQuality and AlnotiaCustomerServiceURL as keys for
        /// IConfigurationManager.
        /// </summary>
        public static string AppPhoneNumber = "AppPhoneNumber";
        public static string DisplayMyNumber = "DisplayMyNumber";
        public static string EvaluateCallQuality = "EvaluateCallQuality";
        public static string AlnotiaCustomerServiceURL = "AlnotiaCustomerServiceURL";
        public static string AppVersionNumber = "AppVersionNumber";
        public static string UrlToPing = Env("UrlToPing", "http://www.google.com");
        /// <summary>
        /// A bare host name with no scheme, unlike UrlToPing, and it cannot be overridden through
        /// Env.
        /// </summary>
        public static string UrlToPingIOS = "www.google.com";
        public static string CaptivePortalUrl = Env("CaptivePortalUrl", "http://www.google.com");
        public static string CaptivePortalTestUrl = Env("CaptivePortalTestUrl", "http://clients3.google.com/generate_204");
        /// <summary>
        /// DMSHTTPService appends endpoint names directly to this value, so an override must keep
        /// the trailing separator.
        /// </summary>
        public static string GalvorioDMSUrl = Env("GalvorioDMSUrl", "https://dms.example/comserver/API/V1/AppServices.svc/");
        public static string AuthorizeUrl = Env("AuthorizeUrl", "https://dms.example/comserver/oauth2.0/authorize");
        /// <summary>
        /// PEM text with CRLF line breaks embedded in the string. An environment override replaces
        /// the whole block.
        /// </summary>
        public static string OAuthPublicKey = Env("OAuthPublicKey", "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCB3rfnLVjtDb82oyHmU+wCNSAYB4kCMSyGitx43sv1ZLxd8lbogvffAwMw/BYDFSL3NHAu3WKEjuNMI2DiNU7Q2GLfrrXywrbRWPkK4d6t57VskoYOC/Ig1Kvptq/7/jOavLnAN1W88bnbjtZrXvRjjz/9BuwLLzbkdPtanIXSOwIDAQAB\r\n-----END PUBLIC KEY-----");
        public static string AlnotiaSSOUrl = Env("AlnotiaSSOUrl", "https://sso.example/sso/ext/signon.do");
        public static string SSOAppId = Env("SSOAppId", "YOUR_SSO_APP_ID");        
        /// <summary>
        /// Unlike the two Site fields below, these addresses are fixed and ignore environment
        /// variables.
        /// </summary>
        public static string STUNServerAddress = "stun-main.example";
        public static string STUNServerTestbed = "stun-test.example";
        public static string STUNServerSite1 = Env("STUNServerSite1", "stun-main.example");
        public static string STUNServerSite2 = Env("STUNServerSite2", "stun-backup.example");
        /// <summary>
        /// int.Parse runs during static initialization. A non-numeric STUNServerPort variable
        /// therefore throws from the type initializer, and every later access to Constants fails
        /// with TypeInitializationException.
        /// </summary>
        public static int STUNServerPort = int.Parse(Env("STUNServerPort", "10002"));
        public static int InactiveLogoutTreshold = 30;

        /// <summary>
        /// Paths into the device-management configuration tree, relative to its root; they are
        /// lookup keys, not values.
        /// </summary>
        public static string DM_QOS_DETECT_TIMEOUT = "./GalvorioExt/OpenApi/Qos/QosDetectTimeout";
        public static string DM_QOS_GOOD_PKTLOSS = "./GalvorioExt/OpenApi/Qos/QosGoodPktloss";
        public static string DM_QOS_GOOD_DELAY = "./GalvorioExt/OpenApi/Qos/QosGoodDelay";
        public static string DM_QOS_GOOD_JITTER = "./GalvorioExt/OpenApi/Qos/QosGoodJitter";
        public static string DM_QOS_AVERAGE_PKTLOSS = "./GalvorioExt/OpenApi/Qos/QosAveragePktloss";
        public static string DM_QOS_AVERAGE_DELAY = "./GalvorioExt/OpenApi/Qos/QosAverageDelay";
        public static string DM_QOS_AVERAGE_JITTER = "./GalvorioExt/OpenApi/Qos/QosAverageJitter";
        public static string DM_QOS_HANDOVER_PKTLOSS = "./GalvorioExt/OpenApi/Qos/QosHandoverPktloss";
        public static string DM_QOS_HANDOVER_DELAY = "./GalvorioExt/OpenApi/Qos/QosHandoverDelay";
        public static string DM_QOS_HANDOVER_JITTER = "./GalvorioExt/OpenApi/Qos/QosHandoverJitter";


        /// <summary>
        /// Same path form as the QoS keys, under the CustomerService branch.
        /// </summary>
        public static string DM_COMMON_FAQURL = "./GalvorioExt/OpenApi/CustomerService/FAQUrl";
        public static string DM_COMMON_CUSTOMERSRVURL = "./GalvorioExt/OpenApi/CustomerService/CustomerServiceUrl";
        public static string DM_COMMON_HELPURL = "./GalvorioExt/OpenApi/CustomerService/HelpUrl";
        public static string DM_COMMON_FORGETPWDURL = "./GalvorioExt/OpenApi/CustomerService/ForgetPwdUrl";
        public static string DM_COMMON_SERVICEPLANURL = "./GalvorioExt/OpenApi/CustomerService/ServicePlanUrl";
        public static string DM_COMMON_TCURL = "./GalvorioExt/OpenApi/CustomerService/TcUrl";
        public static string DM_COMMON_SPNUMBERLISTURL = "./GalvorioExt/OpenApi/CustomerService/SpNumberListUrl";
        public static string DM_COMMON_TCVERSION = "./GalvorioExt/OpenApi/CustomerService/TcVersion";
        public static string DM_COMMON_SPNUMBERLISTVERSION = "./GalvorioExt/OpenApi/CustomerService/SpNumberListVersion";

        /// <summary>
        /// Overridable like the server addresses; the default is used only when the variable is
        /// absent.
        /// </summary>
        public static string GalvorioAESIVString = Env("GalvorioAESIVString", "YOUR_GALVORIO_AES_IV");
        public static string GalvorioAESKeyString = Env("GalvorioAESKeyString", "YOUR_GALVORIO_AES_KEY");
        public static string LocalAESKeyString = Env("LocalAESKeyString", "YOUR_LOCAL_AES_KEY");

        /// <summary>
        /// These cannot be overridden. HelpURLNL and HelpURLEN hold the same address, as do
        /// PrivacyURLNL and PrivacyURLEN.
        /// </summary>
        public static string HelpURLNL = "http://help.example/help";
        public static string HelpURLEN = "http://help.example/help";
        public static string HelpURLFR = "http://help.example/aide";
        public static string ForgotPasswordURLFR = "http://account.example/password.recover.fr";
        public static string ForgotPasswordURLEN = "http://account.example/password.recover.en";
        public static string ForgotPasswordURLNL = "http://account.example/password.recover.nl";
        public static string PrivacyURLNL = "https://privacy.example/nl/privacy";
        public static string PrivacyURLEN = "https://privacy.example/nl/privacy";
        public static string PrivacyURLFR = "https://privacy.example/fr/privacy";


        /// <summary>
        /// Empty, so any membership check against this array is false for every model.
        /// </summary>
        public static string[] SamsungIPv6WorkaroundModels = new string[] { };

        /// <summary>
        /// Server addresses and deployment secrets take the environment variable of the field's
        /// name when it is set.
        /// </summary>
        private static string Env(string name, string value)
        {
            // A variable set to an empty string is not null and so replaces the default; only an
            // unset variable falls back.
            return System.Environment.GetEnvironmentVariable(name) ?? value;
        }
    }
}
