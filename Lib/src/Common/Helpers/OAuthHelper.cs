/*
 * Turns the device-management OAuth response JSON into an OAuthToken and decodes its access token
 * as a JWT with the public key from settings. Both return fallback values instead of throwing.
 */
using System;
using JosePCL.Keys.Rsa;
using Newtonsoft.Json;

namespace Lib.Common.Helpers
{
    public static class OAuthHelper
    {
        public static OAuthToken ParseDMAccessToken(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<OAuthToken>(json);
            }
            catch (Exception)
            {
                // Malformed JSON yields an empty token with null fields rather than an exception.
                return new OAuthToken();
            }
        }

        public static JWToken DecodeDMAccessCode(OAuthToken token)
        {
            try
            {
                var jwTokenString = JosePCL.Jwt.Decode(token.DMAccessToken, PublicKey.Load(Settings.Constants.OAuthPublicKey));
                return JsonConvert.DeserializeObject<JWToken>(jwTokenString);
           } catch (Exception) {
                // Any decoding or parsing failure gives null, which callers must check for.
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
        /// <summary>
        /// Not mapped from JSON; it stays null after parsing unless code sets it.
        /// </summary>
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
