using System;
using JosePCL.Keys.Rsa;
using Newtonsoft.Json;

namespace Lib.Common.Helpers
{
    public static class OAuthHelper
    {
        private const string _publicKey = "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCB3rfnLVjtDb82oyHmU+wCNSAYB4kCMSyGitx43sv1ZLxd8lbogvffAwMw/BYDFSL3NHAu3WKEjuNMI2DiNU7Q2GLfrrXywrbRWPkK4d6t57VskoYOC/Ig1Kvptq/7/jOavLnAN1W88bnbjtZrXvRjjz/9BuwLLzbkdPtanIXSOwIDAQAB\r\n-----END PUBLIC KEY-----";

        public static OAuthToken IsValidDMAccessToken(string json)
        {
            try
            {
                OAuthToken token = JsonConvert.DeserializeObject<OAuthToken>(json);
                return token;
            }
            catch (Exception)
            {
                return new OAuthToken();
            }
        }

        public static JWToken DecodeDMAccessCode(OAuthToken token)
        {
            try
            {
                var jwTokenString = JosePCL.Jwt.Decode(token.DMAccessToken, PublicKey.Load(_publicKey));
                JWToken jwToken = JsonConvert.DeserializeObject<JWToken>(jwTokenString);
                return jwToken;
           } catch (Exception) {
                return null;
           }
        }
    }

    public class OAuthToken
    {
        [JsonProperty("dm_access_token")]
        public string DMAccessToken { get; set; }
        [JsonProperty("error")]
        public string Error { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [JsonIgnore]
		public string Salt { get; set; }
	}

    public class JWToken
	{
        [JsonProperty("iss")]
		public string Iss { get; set; }
		
        [JsonProperty("salt")]
		public string Salt { get; set; }

		[JsonProperty("iat")]
		public string Iat { get; set; }

        [JsonProperty("exp")]
		public string Exp { get; set; }
    }
}
