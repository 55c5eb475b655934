/*
 * Encrypts and decrypts strings with a passphrase read from ServerManager.Me.CipherPassword,
 * producing and consuming Base64 text. Encrypt draws a fresh random salt and IV and derives the
 * key from the passphrase and salt with PBKDF2. It then runs Rijndael in CBC mode with PKCS7
 * padding and prepends salt and IV to the ciphertext. Decrypt splits that same layout apart and
 * repeats the derivation, so both sides must share the passphrase and the constants below.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public static class Cipher
{
    /// <summary>
    /// Used both as the key length and as the Rijndael block length in bits; Keysize / 8 gives the
    /// 32-byte key, salt and IV slices.
    /// </summary>
    private const int Keysize = 256;
    /// <summary>
    /// PBKDF2 round count; strings encrypted with a different count will not decrypt.
    /// </summary>
    private const int DerivationIterations = 1000;

    public static string Encrypt(string plainText)
    {
        string passPhrase = ServerManager.Me.CipherPassword;
        var saltStringBytes = Generate256BitsOfRandomEntropy();
        var ivStringBytes = Generate256BitsOfRandomEntropy();
        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        using (var deriveBytes = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
        {
            var keyBytes = deriveBytes.GetBytes(Keysize / 8);
            using (var symmetricKey = new RijndaelManaged())
            {
                // A 256-bit block means the 32-byte IV fits and the output grows in 32-byte steps:
                // 5 plaintext bytes pad to 32, and with 64 bytes of salt and IV that makes 96
                // bytes, or 128 Base64 characters.
                symmetricKey.BlockSize = Keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Flushing writes the final padded block into memoryStream before its
                            // bytes are read below.
                            cryptoStream.FlushFinalBlock();
                            // Output layout is salt (32 bytes), then IV (32 bytes), then
                            // ciphertext; Decrypt slices in this order.
                            var cipherTextBytes = saltStringBytes;
                            cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                            cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }
    }
    public static string Decrypt(string cipherText)
    {
        string passPhrase = ServerManager.Me.CipherPassword;
        var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
        // Offsets mirror Encrypt's layout: bytes 0-31 are salt, 32-63 are IV, and the rest is
        // ciphertext.
        var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
        var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
        var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
        using (var deriveBytes = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
        {
            var keyBytes = deriveBytes.GetBytes(Keysize / 8);
            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.BlockSize = Keysize;
                symmetricKey.Mode = CipherMode.CBC;
                symmetricKey.Padding = PaddingMode.PKCS7;
                using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                {
                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Plaintext is never longer than its padded ciphertext, so this buffer
                            // is large enough, and decryptedByteCount marks how much of it holds
                            // text.
                            var plainTextBytes = new byte[cipherTextBytes.Length];
                            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }
    }
    private static byte[] Generate256BitsOfRandomEntropy()
    {
        var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.
        using (var rngCsp = new RNGCryptoServiceProvider())
        {
            // Fill the array with cryptographically secure random bytes.
            rngCsp.GetBytes(randomBytes);
        }
        return randomBytes;
    }
}
