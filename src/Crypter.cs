/*
 * Encrypts and decrypts strings with RNCryptor, using as the password the 26 characters of Code
 * that start at index 3, so both directions must use the same slice.
 */
using RNCryptor;

public static class Crypter
{
    private const string Code = "PLACEHOLDER_ENCRYPTION_KEY_VALUE_0000";

    public static string Encrypt(string data)
    {
        Encryptor encryptor = new Encryptor();
        // Substring throws if Code is shorter than 29 characters.
        return encryptor.Encrypt(data, Code.Substring(3, 26));
    }

    public static string Decrypt(string encryptedData)
    {
        Decryptor decryptor = new Decryptor();
        return decryptor.Decrypt(encryptedData, Code.Substring(3, 26));
    }
}
