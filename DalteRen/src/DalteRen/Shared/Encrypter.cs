/*
 * Encrypts and decrypts strings with AES and computes HMAC-SHA256 hashes. The key is rebuilt on
 * every call from two public static byte arrays, so changing either array changes the key for all
 * later calls. Encryption and decryption share one Aes instance and a fixed IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace DalteRen.Shared
{
    public class Encrypter
    {

        public static byte[] key_Part1 = new byte[16]    { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static byte[] key_Part2 = new byte[16]    { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Each byte of the key is the XOR of the bytes at the same index in the two parts, for
        /// example 0x0F ^ 0xF0 = 0xFF. The length comes from key_Part1, so key_Part2 must be at
        /// least that long.
        /// </summary>
        public static byte[] GetKey()
        {
            byte[] xorKey = new byte[key_Part1.Length];
            for (int i = 0; i < xorKey.Length; i++)
            {
                xorKey[i] = (byte) (key_Part1[i] ^ key_Part2[i]);
            }

            return xorKey;
        }

        public static byte[] IV = new byte[16]           { 0xE3, 0x66, 0x60, 0xB8, 0xEB, 0x77, 0x66, 0xA5, 0xA8, 0x55, 0x0B, 0xAC, 0x37, 0xA1, 0x87, 0xDF };
        public static SymmetricAlgorithm _algorithm = Aes.Create();

        public static string EncryptStringBase64(string plaintext)
        {
            MemoryStream ms = new MemoryStream();
            ICryptoTransform encryptor = _algorithm.CreateEncryptor(GetKey(), IV);
            // StreamWriter writes UTF-8 without a BOM, which matches the decoding in
            // DecryptStringBase64. Disposing both streams flushes the final padded block before ms
            // is read.
            using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            using (StreamWriter sw = new StreamWriter(cs))
            {
                sw.Write(plaintext);
            }
            // With PKCS7 padding the output is 16 × (n / 16 + 1) bytes for n UTF-8 bytes, rounding
            // the division down. For example, 20 bytes become 32 bytes and then 44 Base64
            // characters, and an empty string becomes one 16-byte block.
            return Convert.ToBase64String(ms.ToArray());
        }
        public static string DecryptStringBase64(string ciphertext)
        {
            // Invalid Base64 throws FormatException here.
            byte[] text = Convert.FromBase64String(ciphertext);
            MemoryStream ms = new MemoryStream();
            ICryptoTransform decryptor = _algorithm.CreateDecryptor(GetKey(), IV);
            using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
            {
                cs.Write(text, 0, text.Length);
                // This step completes the last block and strips its padding. A wrong key or
                // corrupted data usually throws CryptographicException here.
                cs.FlushFinalBlock();
            }

            byte[] decryptBytes = ms.ToArray();
            return Encoding.UTF8.GetString(decryptBytes);
        }

        public static string CreateHashBase64(string text)
        {
            // Uses the same derived key. Equal inputs give equal 32-byte digests, which encode to
            // 44 Base64 characters.
            HMACSHA256 hashAlgo = new HMACSHA256(Encrypter.GetKey());
            return Convert.ToBase64String(hashAlgo.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }
}
