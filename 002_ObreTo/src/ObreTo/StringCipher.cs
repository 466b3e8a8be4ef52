/*
 * Reversible string encryption for values kept in the preferences (the session id): AES-256-CBC
 * with a random IV stored in front of the cipher text, the whole as Base64. The key is derived in
 * code from a fixed phrase, so this hides the value from a reader of the file, not from the program.
 */
using System.Security.Cryptography;
using System.Text;

namespace ObreTo;

public static class StringCipher
{
    static readonly byte[] key = Rfc2898DeriveBytes.Pbkdf2("ObreTo.StringCipher", Encoding.UTF8.GetBytes("ObreTo.SESSION"), 10000, HashAlgorithmName.SHA256, 32);

    public static string Encrypt(string plainText)
    {
        using Aes aes = Aes.Create();
        aes.Key = key;
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
        return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
    }

    /// <summary>
    /// Text that was not made by Encrypt (not Base64, too short, wrong key or padding) gives an
    /// empty string, which the sign-in then refuses like an unknown session.
    /// </summary>
    public static string Decrypt(string cipherText)
    {
        try
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using Aes aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
        catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentException)
        {
            MauiProgram.logger.Error(ex);
            return string.Empty;
        }
    }
}
