/*
 * Hashing and AES helpers for strings. DMSHelper produces lowercase hex MD5 and SHA-256 digests
 * and wraps EncryptionHelper with the AES IV and key from Settings.Constants. EncryptionHelper
 * does AES-CBC with PKCS7 padding, turning plaintext into Base64 and back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lib.Common.Helpers
{
    public static class DMSHelper
    {
        public static string MD5Hash(string value)
        {
            StringBuilder hash = new StringBuilder();
            MD5 md5provider = MD5.Create();

            // Encoding.ASCII maps every non-ASCII character to '?', so different non-ASCII inputs
            // can give the same hash.
            byte[] bytes = md5provider.ComputeHash(Encoding.ASCII.GetBytes(value));

            for (int i = 0; i < bytes.Length; i++)
                hash.Append(bytes[i].ToString("X2"));

            // X2 yields uppercase pairs, so ToLower turns byte 0xAB into "ab".
            return hash.ToString().ToLower();
        }

        public static string EncryptString(string text)
        {
            return EncryptionHelper.EncryptString(text, Settings.Constants.GalvorioAESIVString, Settings.Constants.GalvorioAESKeyString);
        }

        public static string DecryptString(string text)
        {
            return EncryptionHelper.DecryptString(text, Settings.Constants.GalvorioAESIVString, Settings.Constants.GalvorioAESKeyString);
        }

        public static string HashStringSHA256(string text) 
        {
            // Uses UTF-8, unlike MD5Hash, so non-ASCII text keeps its own bytes.
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] bHash = new SHA256Managed().ComputeHash(data);
            string hash = string.Empty;
            foreach (byte b in bHash)
            {
                hash += String.Format("{0:x2}", b);
            }
            return hash;
        }
    }


    public static class EncryptionHelper {
        public static string EncryptString(string text, string IV, string key) {
            using var aesAlg = new AesCryptoServiceProvider();
            aesAlg.BlockSize = 128;
            aesAlg.KeySize = 256;
            // The IV and key are the UTF-8 bytes of the strings, so they must encode to exactly 16
            // and 32 bytes or the assignment throws.
            aesAlg.IV = Encoding.UTF8.GetBytes(IV);
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;

            var data = Encoding.UTF8.GetBytes(text);

            using (var encryptor = aesAlg.CreateEncryptor())
            {
                byte[] cipherText = encryptor.TransformFinalBlock(data, 0, data.Length);
                // PKCS7 always adds padding, so the ciphertext is the input rounded up to the next
                // multiple of 16 bytes, e.g. 5 bytes become 16 and 16 become 32, before Base64
                // encoding.
                return Convert.ToBase64String(cipherText);
            }
        }

        public static string DecryptString(string text, string IV, string key)
        {
            using var aesAlg = new AesCryptoServiceProvider();

            aesAlg.BlockSize = 128;
            aesAlg.KeySize = 256;
            aesAlg.IV = Encoding.UTF8.GetBytes(IV);
            aesAlg.Key = Encoding.UTF8.GetBytes(key);
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;

            byte[] buffer = Convert.FromBase64String(text);
            using var memoryStream = new MemoryStream(buffer);
            using (var decryptor = aesAlg.CreateDecryptor())
            {
                using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // Plaintext is never longer than the ciphertext, so a buffer of the cipher length
                // is enough; ReadAtLeast with throwOnEndOfStream false returns how many bytes
                // remain after padding is removed.
                byte[] outputBuffer = new byte[buffer.Length];
                int readCount = cryptoStream.ReadAtLeast(outputBuffer, outputBuffer.Length, false);
                memoryStream.Close();
                cryptoStream.Close();
                return Encoding.UTF8.GetString(outputBuffer, 0, readCount);
            }
        }
    }
}
