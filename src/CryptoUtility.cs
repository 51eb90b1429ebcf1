/*
 * Encrypts and authenticates save JSON with AES-256 in CBC mode plus an HMAC-SHA256 tag, and
 * reverses the process. KeyProvider rebuilds fixed key material and stretches it with PBKDF2 into
 * one AES key and one HMAC key, and both CryptoUtility methods call it on every use. EncryptJson
 * returns an EncryptedSaveFile holding the base64 IV, ciphertext and tag, and DecryptToJson checks
 * the tag before decrypting.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The save code writes and reads this as JSON, so its fields must stay public and serializable;
/// decryption reads only iv, cipher and hmac, never version.
/// </summary>
[Serializable]
public class EncryptedSaveFile
{
    public int version = 1;
    public string iv;   // base64 initialization vector
    public string cipher;     // base64 ciphertext
    public string hmac;        // base64 SHA256 hmac over (iv + cipher)
}

/// <summary>
/// Derives the AES and HMAC keys from the obfuscated key parts.
/// </summary>
public static class KeyProvider
{
    // Hardcoded obfuscated key parts (obfuscated so plain strings aren't obvious)
    private static readonly byte[] partA = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static readonly byte[] partB = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    // Salt for key derivation.
    private static readonly byte[] salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// PBKDF2 round count; every encrypt and decrypt repeats the full derivation, so raising it
    /// slows each save and load.
    /// </summary>
    private const int Iterations = 10000;

    public static void GetDerivedKeys(out byte[] aesKey, out byte[] hmacKey)
    {
        // Unscramble each part to recover the original key material
        byte[] combined = new byte[partA.Length + partB.Length];
        // Each first-part byte is XORed with one mask; each second-part byte is XORed with another
        // mask and then raised by its index, since j & 0x0F equals j for 16 bytes, and the byte
        // cast wraps sums past 255.
        for (int i = 0; i < partA.Length; i++) combined[i] = (byte)(partA[i] ^ 0x5A);
        for (int j = 0; j < partB.Length; j++) combined[partA.Length + j] = (byte)((partB[j] ^ 0xA3) + (j & 0x0F));

        // With a fixed password, salt and round count the output never changes between runs, which
        // is what lets a later session decrypt an earlier save.
        using (var derive = new Rfc2898DeriveBytes(Convert.ToBase64String(combined), salt, Iterations, HashAlgorithmName.SHA256))
        {
            // Bytes 0-31 become the AES-256 key and bytes 32-63 the HMAC key, so the two keys
            // never overlap.
            byte[] keyMaterial = derive.GetBytes(64);
            aesKey = new byte[32];
            hmacKey = new byte[32];
            Buffer.BlockCopy(keyMaterial, 0, aesKey, 0, 32);
            Buffer.BlockCopy(keyMaterial, 32, hmacKey, 0, 32);
        }
    }
}

/// <summary>
/// AES-256-CBC + HMAC-SHA256 authenticated encryption.
/// </summary>
public static class CryptoUtility
{
    public static EncryptedSaveFile EncryptJson(string plainJson)
    {
        KeyProvider.GetDerivedKeys(out byte[] aesKey, out byte[] hmacKey);

        using (var aes = Aes.Create())
        {
            aes.KeySize = 256;
            aes.Key = aesKey;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // A fresh random IV per call makes identical JSON encrypt differently on each save;
            // the IV is stored in the file because decryption needs it.
            aes.GenerateIV();

            using (var encryptor = aes.CreateEncryptor())
            using (var ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            using (var sw = new StreamWriter(cs, Encoding.UTF8))
            {
                sw.Write(plainJson);
                sw.Flush();
                // This pushes the PKCS7-padded last block into the memory stream; calling
                // ms.ToArray before it would lose the tail of the ciphertext.
                cs.FlushFinalBlock();

                byte[] cipher = ms.ToArray();
                byte[] iv = aes.IV;

                // HMAC over iv+cipher
                byte[] toHmac = new byte[iv.Length + cipher.Length];
                // The tag covers IV and ciphertext together, so altering either fails
                // verification; a 16-byte IV and a 48-byte ciphertext give a 64-byte HMAC input.
                Buffer.BlockCopy(iv, 0, toHmac, 0, iv.Length);
                Buffer.BlockCopy(cipher, 0, toHmac, iv.Length, cipher.Length);

                byte[] mac;
                using (var hmac = new HMACSHA256(hmacKey))
                {
                    mac = hmac.ComputeHash(toHmac);
                }

                var wrapper = new EncryptedSaveFile
                {
                    version = 1,
                    iv = Convert.ToBase64String(iv),
                    cipher = Convert.ToBase64String(cipher),
                    hmac = Convert.ToBase64String(mac)
                };
                return wrapper;
            }
        }
    }

    /// <summary>
    /// Throws instead of returning null: a CryptographicException on a tag mismatch or bad padding,
    /// and a decoding exception on malformed base64; SaveManager.Load turns all of these into
    /// false.
    /// </summary>
    public static string DecryptToJson(EncryptedSaveFile file)
    {
        KeyProvider.GetDerivedKeys(out byte[] aesKey, out byte[] hmacKey);

        byte[] iv = Convert.FromBase64String(file.iv);
        byte[] cipher = Convert.FromBase64String(file.cipher);
        byte[] mac = Convert.FromBase64String(file.hmac);

        // verify HMAC first
        byte[] toHmac = new byte[iv.Length + cipher.Length];
        Buffer.BlockCopy(iv, 0, toHmac, 0, iv.Length);
        Buffer.BlockCopy(cipher, 0, toHmac, iv.Length, cipher.Length);

        using (var hmac = new HMACSHA256(hmacKey))
        {
            byte[] computed = hmac.ComputeHash(toHmac);
            if (!ConstantTimeEquals(computed, mac))
                throw new CryptographicException("Save file failed integrity check (HMAC mismatch).");
        }

        using (var aes = Aes.Create())
        {
            aes.KeySize = 256;
            aes.Key = aesKey;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            using (var ct = aes.CreateDecryptor())
            using (var ms = new MemoryStream(cipher))
            using (var cs = new CryptoStream(ms, ct, CryptoStreamMode.Read))
            using (var sr = new StreamReader(cs, Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// ORs together the XOR of every byte pair, so the loop's length does not depend on where the
    /// first difference lies; only a length mismatch returns early. For example, {1,2} against
    /// {1,3} gives diff 0 and then 1, so the result is false.
    /// </summary>
    private static bool ConstantTimeEquals(byte[] a, byte[] b)
    {
        if (a.Length != b.Length) return false;
        int diff = 0;
        for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
        return diff == 0;
    }
}
