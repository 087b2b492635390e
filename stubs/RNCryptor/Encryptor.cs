// Stand-in for the RNCryptor library (RNCryptor.Encryptor): Encrypt(plaintext, password) gives the
// base64 text of an RNCryptor version 3 message (see Format.cs).
using System;
using System.Security.Cryptography;
using System.Text;

namespace RNCryptor
{
    public class Encryptor
    {
        public string Encrypt(string plaintext, string password)
        {
            byte[] encryptionSalt = RandomNumberGenerator.GetBytes(Format.SaltLength);
            byte[] hmacSalt = RandomNumberGenerator.GetBytes(Format.SaltLength);
            byte[] iv = RandomNumberGenerator.GetBytes(Format.IvLength);

            byte[] ciphertext;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Format.Key(password, encryptionSalt);
                ciphertext = aes.EncryptCbc(Encoding.UTF8.GetBytes(plaintext), iv, PaddingMode.PKCS7);
            }

            byte[] message = new byte[Format.HeaderLength + ciphertext.Length + Format.HmacLength];
            message[0] = Format.Version;
            message[1] = Format.PasswordOption;
            Buffer.BlockCopy(encryptionSalt, 0, message, 2, Format.SaltLength);
            Buffer.BlockCopy(hmacSalt, 0, message, 2 + Format.SaltLength, Format.SaltLength);
            Buffer.BlockCopy(iv, 0, message, 2 + 2 * Format.SaltLength, Format.IvLength);
            Buffer.BlockCopy(ciphertext, 0, message, Format.HeaderLength, ciphertext.Length);

            int signedLength = Format.HeaderLength + ciphertext.Length;
            byte[] hmac = HMACSHA256.HashData(Format.Key(password, hmacSalt), new ReadOnlySpan<byte>(message, 0, signedLength));
            Buffer.BlockCopy(hmac, 0, message, signedLength, Format.HmacLength);

            return Convert.ToBase64String(message);
        }
    }
}
