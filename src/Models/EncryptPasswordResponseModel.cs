/*
 * Response holding a lowercase code string and a Message string.
 */
namespace JalsaVan.Models
{
    public class EncryptPasswordResponseModel
    {
        public string code { get; set; }
        public string Message { get; set; }
    }
}
