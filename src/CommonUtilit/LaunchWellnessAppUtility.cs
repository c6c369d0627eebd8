using System;
using System.Linq;
using System.Security.Cryptography;

namespace JalsaVan.CommonUtilit
{
    public class LaunchWellnessAppUtility
    {
        const string CodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";

        /// <summary>A random code of letters and digits, such as the login captcha.</summary>
        public string GenerateCode(int length)
            => new string(Enumerable.Range(0, length).Select(_ => CodeCharacters[RandomNumberGenerator.GetInt32(CodeCharacters.Length)]).ToArray());

        /// <summary>A fresh random key of letters and digits for one wellness launch.</summary>
        public string GenerateCoupon(int length) => GenerateCode(length);

        /// <summary>
        /// Encrypts the member's id for the wellness launch link with the launch's key, the same way
        /// as the letter links (the key takes the salt's place), escaped for a URL.
        /// </summary>
        public string EncryptStringOut(string plainText, string iv) => new EncryptDecryptQueryString().EncryptAES(plainText, iv);
    }
}
