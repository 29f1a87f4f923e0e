using System;
using System.Text;

/// <summary>
/// Encodes a stored value so that it is not kept as plain text: each byte is mixed with a key,
/// then written as Base64. Decrypt undoes it; text that is not such an encoding decrypts to an
/// empty string.
/// </summary>
public static class EncryptManager
{
    private static readonly byte[] key = Encoding.UTF8.GetBytes("paint-the-ring");

    public static string Encrypt(string plainText)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(Mix(bytes));
    }

    public static string Decrypt(string cipherText)
    {
        try
        {
            return Encoding.UTF8.GetString(Mix(Convert.FromBase64String(cipherText)));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
    }

    private static byte[] Mix(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] ^= key[i % key.Length];
        }
        return bytes;
    }
}
