using System;
using System.Security.Cryptography;
using System.Text;

namespace JalsaVan.CommonUtilit
{
    /// <summary>
    /// Encrypts the query of a letter link (e-card, claim form) so that only the server, which is
    /// told the salt, can read it back: AES-256-CBC with PKCS7 padding, the key the SHA-256 and the
    /// IV the MD5 of the salt, written as base64 escaped for a URL.
    /// </summary>
    public class EncryptDecryptQueryString
    {
        public string EncryptAES(string plainText, string salt)
        {
            var saltBytes = Encoding.UTF8.GetBytes(salt ?? "");
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(saltBytes);
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), MD5.HashData(saltBytes), PaddingMode.PKCS7);
            return Uri.EscapeDataString(Convert.ToBase64String(cipher));
        }
    }
}
