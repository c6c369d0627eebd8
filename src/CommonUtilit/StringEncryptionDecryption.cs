using System;
using System.Text;

namespace JalsaVan.CommonUtilit
{
    public class StringEncryptionDecryption
    {
        /// <summary>The text's UTF-8 bytes as hex digits, e.g. "98" gives "3938".</summary>
        public string ConvertStringToHex(string value) => Convert.ToHexString(Encoding.UTF8.GetBytes(value));
    }
}
