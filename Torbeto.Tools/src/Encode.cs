/*
 * Encrypts strings with DES into Base64 text and decrypts them back, using a key and IV built in
 * the constructor from two strings. GetHash and DecodeHash wrap the private Encrypt and Decrypt
 * helpers, which round-trip one line of text.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Torbeto.Tools
{
    public class Encode
    {
        private DESCryptoServiceProvider key = new DESCryptoServiceProvider();

        public Encode(string partKey, string year)
        {
            // If partKey is longer than twelve characters, Substring throws; a shorter one is
            // filled out to twelve characters from the end of the literal, with each dot replaced
            // by V.
            key.Key = System.Convert.FromBase64String(partKey.Replace(".", "V") + "AAAAAAAAAAA=".Substring(partKey.Length));
            key.IV = System.Convert.FromBase64String(year + "AAAAAAA=");
        }

        public string GetHash(string data)
        {
            return System.Convert.ToBase64String(Encrypt(data, key));
        }

        public string DecodeHash(string data)
        {
            return Decrypt(System.Convert.FromBase64String(data), key);
        }

        private byte[] Encrypt(string data, SymmetricAlgorithm key)
        {
            MemoryStream enc = new MemoryStream();

            CryptoStream cryp = new CryptoStream(enc, key.CreateEncryptor(), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(cryp);

            // Decrypt's ReadLine drops the line break that WriteLine adds, so input containing its
            // own line breaks comes back only up to the first one.
            writer.WriteLine(data);

            // Closing the writer flushes the final padded block, so it has to happen before
            // ToArray.
            writer.Close();
            cryp.Close();

            byte[] encr = enc.ToArray();

            enc.Close();
            return encr;
        }

        private string Decrypt(byte[] data, SymmetricAlgorithm key)
        {
            MemoryStream mem = new MemoryStream(data);

            CryptoStream cryp = new CryptoStream(mem, key.CreateDecryptor(), CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cryp);

            string value = reader.ReadLine();

            reader.Close();
            cryp.Close();
            mem.Close();

            return value;
        }
    }
}
