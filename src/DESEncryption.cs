/*
 * Encrypts strings with DES under a password and decrypts them back. Encrypt draws a random IV and
 * derives an 8-byte key from the password with Rfc2898DeriveBytes, using the IV as salt and 1000
 * iterations. It returns Base64 of the IV followed by the ciphertext. TryDecrypt reads that layout
 * back and reports failure instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DESEncryption : IEncryption
{
    private const int Iterations = 1000;

    #region IEncryption implementation

    public string Encrypt(string plainText, string password)
    {
        if (plainText == null) {
            throw new ArgumentNullException("plainText");
        }
        if (string.IsNullOrEmpty(password)) {
            throw new ArgumentNullException("password");
        }

        var algorithm = new DESCryptoServiceProvider();
        algorithm.GenerateIV();

        var key = new Rfc2898DeriveBytes(password, algorithm.IV, Iterations);
        var keyBytes = key.GetBytes(8);

        using (var memoryStream = new MemoryStream()) {
            using (var cryptoStream = new CryptoStream(memoryStream, algorithm.CreateEncryptor(keyBytes, algorithm.IV), CryptoStreamMode.Write)) {
                // The IV is written to the underlying stream before any ciphertext, so it fills
                // the first 8 bytes that TryDecrypt reads back.
                memoryStream.Write(algorithm.IV, 0, algorithm.IV.Length);

                var sourceBytes = Encoding.UTF8.GetBytes(plainText);
                cryptoStream.Write(sourceBytes, 0, sourceBytes.Length);
                cryptoStream.FlushFinalBlock();

                // This is read after FlushFinalBlock so the padded last block is included. A
                // 5-byte text gives 8 IV bytes plus one 8-byte block: 16 bytes, or 24 Base64
                // characters.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password)) {
            plainText = string.Empty;
            return false;
        }

        try {
            var cypherBytes = Convert.FromBase64String(cipherText);

            using (var memoryStream = new MemoryStream(cypherBytes)) {
                var algorithm = new DESCryptoServiceProvider();

                var ivBytes = new byte[8];
                memoryStream.Read(ivBytes, 0, ivBytes.Length);

                var key = new Rfc2898DeriveBytes(password, ivBytes, Iterations);
                var keyBytes = key.GetBytes(8);

                using (var cryptoStream = new CryptoStream(memoryStream, algorithm.CreateDecryptor(keyBytes, ivBytes), CryptoStreamMode.Read)) {
                    using (var reader = new StreamReader(cryptoStream)) {
                        plainText = reader.ReadToEnd();
                        return true;
                    }
                }
            }
        }
        catch (Exception e) {
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }

    #endregion
}
