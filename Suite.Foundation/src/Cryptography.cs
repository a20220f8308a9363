/*
 * Turns text into Base64 TripleDES ciphertext and back again. The public methods only choose the
 * key text: either the common key, or the common key with a product name appended. CreateTripleDes
 * derives the key bytes from that text, using either its MD5 hash or the text padded to 24
 * characters. It always uses ECB mode with PKCS7 padding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Suite.Foundation
{
    /// <summary>
    ///     Encrypts the licence files. Each product file has its own key; the suite file uses the common one.
    /// </summary>
    public static class Cryptography
    {
        public enum ApplicationEncryptionType
        {
            Profiling,
            Rate,
            Field
        }

        private const string SecurityKey = "SensorTraceSuite";

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            return Encrypt(toEncrypt, useHashing, SecurityKey);
        }

        public static string Encrypt(string toEncrypt, bool useHashing, ApplicationEncryptionType encryptionType)
        {
            // Concatenating an enum appends its member name, for example "Rate", so each product
            // gets a different key text.
            return Encrypt(toEncrypt, useHashing, SecurityKey + encryptionType);
        }

        public static string Decrypt(string cipherString)
        {
            var toDecrypt = Convert.FromBase64String(cipherString);
            // Decryption always hashes the common key, so it reverses only Encrypt called with
            // useHashing true and no product type.
            using (var tdes = CreateTripleDes(true, SecurityKey))
            {
                var result = tdes.CreateDecryptor().TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);
                return Encoding.UTF8.GetString(result);
            }
        }

        private static string Encrypt(string toEncrypt, bool useHashing, string key)
        {
            var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            using (var tdes = CreateTripleDes(useHashing, key))
            {
                var result = tdes.CreateEncryptor().TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Convert.ToBase64String(result);
            }
        }

        private static TripleDES CreateTripleDes(bool useHashing, string key)
        {
            // Padding with spaces and then cutting at 24 always gives 24 characters, which is a
            // three-key TripleDES key for single-byte text. For example, a 10-character key gets
            // 14 spaces, and anything past 24 characters is dropped.
            var keyArray = Encoding.UTF8.GetBytes(key.PadRight(24).Substring(0, 24));
            if (useHashing)
            {
                using (var md5 = MD5.Create())
                {
                    // MD5 yields 16 bytes, which TripleDES takes as a two-key key. The hash covers
                    // the whole key text, so with hashing an appended product name always changes
                    // the key.
                    keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
            }

            var tdes = TripleDES.Create();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            return tdes;
        }
    }
}
