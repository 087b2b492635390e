// Stand-in for the RNCryptor library (RNCryptor.Decryptor): Decrypt(base64, password) reads an RNCryptor
// version 3 message (see Format.cs) and gives the plaintext, or an empty string when the text is not
// such a message, the password is wrong or the message was altered.
using System;
using System.Security.Cryptography;
using System.Text;

namespace RNCryptor
{
    public class Decryptor
    {
        public string Decrypt(string encryptedBase64, string password)
        {
            try
            {
                byte[] message = Convert.FromBase64String(encryptedBase64);
                int ciphertextLength = message.Length - Format.HeaderLength - Format.HmacLength;
                if (ciphertextLength < 16 || ciphertextLength % 16 != 0
                    || message[0] != Format.Version || message[1] != Format.PasswordOption)
                {
                    return string.Empty;
                }

                byte[] encryptionSalt = new byte[Format.SaltLength];
                byte[] hmacSalt = new byte[Format.SaltLength];
                byte[] iv = new byte[Format.IvLength];
                Buffer.BlockCopy(message, 2, encryptionSalt, 0, Format.SaltLength);
                Buffer.BlockCopy(message, 2 + Format.SaltLength, hmacSalt, 0, Format.SaltLength);
                Buffer.BlockCopy(message, 2 + 2 * Format.SaltLength, iv, 0, Format.IvLength);

                int signedLength = Format.HeaderLength + ciphertextLength;
                byte[] hmac = HMACSHA256.HashData(Format.Key(password, hmacSalt), new ReadOnlySpan<byte>(message, 0, signedLength));
                if (!CryptographicOperations.FixedTimeEquals(hmac, new ReadOnlySpan<byte>(message, signedLength, Format.HmacLength)))
                {
                    return string.Empty;
                }

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Format.Key(password, encryptionSalt);
                    byte[] plaintext = aes.DecryptCbc(new ReadOnlySpan<byte>(message, Format.HeaderLength, ciphertextLength), iv, PaddingMode.PKCS7);
                    return Encoding.UTF8.GetString(plaintext);
                }
            }
            catch (FormatException)
            {
                return string.Empty;
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }
    }
}
