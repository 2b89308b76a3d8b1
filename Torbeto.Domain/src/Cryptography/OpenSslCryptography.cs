/*
 * Turns text into the salted Base64 AES layout described on the class, and back again.
 * OpenSSLEncrypt draws a random salt, gets key and IV from DeriveKeyAndIV, and writes header, salt
 * and cipher text before encoding. OpenSSLDecrypt checks the header, reads the salt from bytes 8
 * to 15 and repeats the same derivation, so the passphrase is the only thing both sides must
 * share. CreateAes sets the same CBC mode and PKCS7 padding for both directions, and the text is
 * UTF-8 on both sides.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torbeto.Domain.Cryptography
{
    /// <summary>
    /// AES-256-CBC in the format of "openssl enc -aes-256-cbc -base64": "Salted__", an 8-byte
    /// salt and the cipher text, in Base64; key and IV come from the passphrase and the salt
    /// (EVP_BytesToKey with MD5).
    /// </summary>
    public class OpenSslCryptography
    {
        static readonly byte[] _SaltHeader = Encoding.ASCII.GetBytes("Salted__");

        public string OpenSSLEncrypt(string plainText, string passphrase)
        {
            byte[] salt = new byte[8];
            // A new random salt on every call gives a different key, IV and output, even for the
            // same text and passphrase.
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            byte[] key, iv;
            DeriveKeyAndIV(passphrase, salt, out key, out iv);
            byte[] cipher;
            using (var aes = CreateAes(key, iv))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
            var result = new MemoryStream();
            result.Write(_SaltHeader, 0, 8);
            result.Write(salt, 0, 8);
            result.Write(cipher, 0, cipher.Length);
            return Convert.ToBase64String(result.ToArray());
        }

        public string OpenSSLDecrypt(string encrypted, string passphrase)
        {
            byte[] data = Convert.FromBase64String(encrypted);
            // Below 16 bytes there is no room for the 8-byte header and the 8-byte salt.
            if (data.Length < 16 || Encoding.ASCII.GetString(data, 0, 8) != "Salted__")
                throw new CryptographicException("The text is not in the salted OpenSSL format.");
            byte[] salt = new byte[8];
            Array.Copy(data, 8, salt, 0, 8);
            byte[] key, iv;
            DeriveKeyAndIV(passphrase, salt, out key, out iv);
            using (var aes = CreateAes(key, iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                // The cipher text starts after header and salt, at byte 16.
                byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        static Aes CreateAes(byte[] key, byte[] iv)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }

        /// <summary>
        /// EVP_BytesToKey: D_i = MD5(D_(i-1) + passphrase + salt) until 32 key and 16 IV bytes.
        /// </summary>
        static void DeriveKeyAndIV(string passphrase, byte[] salt, out byte[] key, out byte[] iv)
        {
            byte[] password = Encoding.UTF8.GetBytes(passphrase);
            var derived = new MemoryStream();
            // Empty at first, so the first round hashes only the passphrase and the salt.
            byte[] block = new byte[0];
            using (var md5 = MD5.Create())
            {
                // Each round adds 16 MD5 bytes, so the loop stops after three rounds with 48
                // bytes: bytes 0 to 31 become the key and bytes 32 to 47 the IV.
                while (derived.Length < 48)
                {
                    byte[] input = new byte[block.Length + password.Length + salt.Length];
                    Buffer.BlockCopy(block, 0, input, 0, block.Length);
                    Buffer.BlockCopy(password, 0, input, block.Length, password.Length);
                    Buffer.BlockCopy(salt, 0, input, block.Length + password.Length, salt.Length);
                    block = md5.ComputeHash(input);
                    derived.Write(block, 0, block.Length);
                }
            }
            byte[] all = derived.ToArray();
            key = new byte[32];
            iv = new byte[16];
            Array.Copy(all, 0, key, 0, 32);
            Array.Copy(all, 32, iv, 0, 16);
        }
    }
}
