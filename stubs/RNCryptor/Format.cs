// Stand-in for the RNCryptor library (RNCryptor namespace): the version 3 password data format shared by
// Encryptor and Decryptor. Layout: version 3, options 1, 8-byte encryption salt, 8-byte HMAC salt, 16-byte
// IV, AES-256-CBC ciphertext (PKCS7), HMAC-SHA256 of all that. Both keys come from the password by
// PBKDF2-SHA1 with 10000 rounds. The work is done by System.Security.Cryptography.
using System.Security.Cryptography;
using System.Text;

namespace RNCryptor
{
    internal static class Format
    {
        internal const byte Version = 3;
        internal const byte PasswordOption = 1;
        internal const int SaltLength = 8;
        internal const int IvLength = 16;
        internal const int HmacLength = 32;
        internal const int HeaderLength = 2 + SaltLength + SaltLength + IvLength;

        internal static byte[] Key(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA1, 32);
        }
    }
}
