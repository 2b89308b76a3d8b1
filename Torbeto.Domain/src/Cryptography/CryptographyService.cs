/*
 * Static text encryption and decryption through OpenSslCryptography, both using the one key held
 * in _Key. Each call creates a new OpenSslCryptography and returns its result unchanged, so
 * Decrypt only reverses text produced with that same key.
 */
using System;

namespace Torbeto.Domain.Cryptography
{
    public class CryptographyService
    {
        static String _Key = "<licence-encryption-key>";

        /// <summary>
        /// Returns OpenSSLEncrypt's output as is.
        /// </summary>
        public static string Encrypt(string plainText) 
        {
            OpenSslCryptography crypt = new OpenSslCryptography();
            string BaseEncrypted = crypt.OpenSSLEncrypt(plainText, _Key);
            return BaseEncrypted;
        }

        public static string Decrypt(string encryptedText)
        {
            OpenSslCryptography crypt = new OpenSslCryptography();
            string BaseEncrypted = crypt.OpenSSLDecrypt(encryptedText, _Key);
            return BaseEncrypted;
        }
    }
}
