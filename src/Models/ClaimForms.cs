/*
 * ClaimForms carries card, token, claim and product identifiers, and CalimResponse holds a
 * ClaimFormURL string with a message.
 */
namespace JalsaVan.Models
{
    public class ClaimForms
    {
        public string CardId { get; set; }
        public string token { get; set; }
        public string ClaimInfoId { get; set; }
        public string ProductCode { get; set; }

    }

    public class CalimResponse
    {
        public string ClaimFormURL { get; set; }
        public string Message { get; set; }
    }
}
