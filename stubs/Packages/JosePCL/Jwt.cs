// Stand-in for the JosePCL library's JWT decoding and RSA public-key loading, as OAuthHelper
// calls them; the work is handed on to the jose-jwt package.
using System.Security.Cryptography;

namespace JosePCL
{
    public static class Jwt
    {
        /// <summary>Verifies the token's signature with the key and returns its payload.</summary>
        public static string Decode(string token, object key)
        {
            return Jose.JWT.Decode(token, key);
        }
    }
}

namespace JosePCL.Keys.Rsa
{
    public static class PublicKey
    {
        /// <summary>Reads a PEM "PUBLIC KEY" block.</summary>
        public static RSA Load(string pem)
        {
            var rsa = RSA.Create();
            rsa.ImportFromPem(pem);
            return rsa;
        }
    }
}
