// Part of the stand-in for the insurer's server: the encoding of the query string of letter links
// (e-card and claim-form pages). The app's EncryptAES(plainText, salt) must produce exactly Encrypt.
using System.Security.Cryptography;
using System.Text;

namespace ApiServer.Routes;

/// <summary>
/// AES-256-CBC with PKCS7 padding. Key = SHA-256 of the UTF-8 salt (32 bytes); IV = the first 16
/// bytes of the MD5 of the UTF-8 salt (MD5 is 16 bytes, so all of it). The plain text is UTF-8; the
/// cipher bytes are written as standard base64 (with '+', '/', '=') and then escaped with
/// Uri.EscapeDataString, so the result can follow the '?' of a URL as it is. The salt the app uses
/// is the time as yyyyMMddhhmmss.
/// </summary>
public static class QueryCipher
{
    static Aes Create(string salt)
    {
        var bytes = Encoding.UTF8.GetBytes(salt ?? "");
        var aes = Aes.Create();
        aes.Key = SHA256.HashData(bytes);
        aes.IV = MD5.HashData(bytes)[..16];
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    public static string Encrypt(string plainText, string salt)
    {
        using var aes = Create(salt);
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), aes.IV, PaddingMode.PKCS7);
        return Uri.EscapeDataString(Convert.ToBase64String(cipher));
    }

    /// <summary>The plain text, or null when the text is not a query encrypted with this salt.</summary>
    public static string Decrypt(string escapedCipher, string salt)
    {
        try
        {
            var cipher = Convert.FromBase64String(Uri.UnescapeDataString(escapedCipher ?? ""));
            using var aes = Create(salt);
            return new UTF8Encoding(false, true).GetString(aes.DecryptCbc(cipher, aes.IV, PaddingMode.PKCS7));
        }
        catch (FormatException) { return null; }
        catch (CryptographicException) { return null; }
        catch (ArgumentException) { return null; }
    }
}
