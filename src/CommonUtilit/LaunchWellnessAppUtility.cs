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
    }
}
