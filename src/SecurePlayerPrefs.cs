/*
 * Stores strings in PlayerPrefs under hashed keys with encrypted values. Each key becomes its MD5
 * digest in uppercase hex, and each value goes through DESEncryption with a constant password.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SecurePlayerPrefs
{
    private const string DefaultPassword = "YOUR_PREFS_PASSWORD_HERE";

    public static void SetString(string key, string value)
    {
        var encryptor = new DESEncryption();

        var encryptedKey = GenerateMD5(key);
        var encryptedValue = encryptor.Encrypt(value, DefaultPassword);

        PlayerPrefs.SetString(encryptedKey, encryptedValue);
    }

    public static string GetString(string key)
    {
        var encryptedKey = GenerateMD5(key);
        if (PlayerPrefs.HasKey(encryptedKey)) {
            var encryptor = new DESEncryption();
            var encryptedValue = PlayerPrefs.GetString(encryptedKey);
            string decryptedValue;
            // The TryDecrypt result is ignored, so a value that fails to decrypt comes back as an
            // empty string.
            encryptor.TryDecrypt(encryptedValue, DefaultPassword, out decryptedValue);

            return decryptedValue;
        }

        return string.Empty;
    }

    /// <summary>
    /// The default applies only to a missing key; a stored value that fails to decrypt still gives
    /// an empty string.
    /// </summary>
    public static string GetString(string key, string defaultValue)
    {
        if (HasKey(key)) {
            return GetString(key);
        } else {
            return defaultValue;
        }
    }

    public static bool HasKey(string key)
    {
        var encryptedKey = GenerateMD5(key);

        return PlayerPrefs.HasKey(encryptedKey);
    }

    private static string GenerateMD5(string text)
    {
        var md5 = MD5.Create();
        var sourceBytes = Encoding.UTF8.GetBytes(text);
        var hashBytes = md5.ComputeHash(sourceBytes);

        var hashStringBuilder = new StringBuilder();
        for (var i = 0; i < hashBytes.Length; i++) {
            // "X2" writes two uppercase hex digits per byte, turning the 16-byte digest into 32
            // characters.
            hashStringBuilder.Append(hashBytes[i].ToString("X2"));
        }

        return hashStringBuilder.ToString();
    }
}
