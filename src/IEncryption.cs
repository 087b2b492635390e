/*
 * Password-based string encryption; TryDecrypt returns whether decryption succeeded and gives the
 * plain text through an out parameter.
 */
using System;

public interface IEncryption
{
    String Encrypt(String plainText, String password);

    Boolean TryDecrypt(String cipherText, String password, out String plainText);
}
