/*
 * Request data carrying client code, claim id, creator, IP address and token, all as strings.
 */
namespace JalsaVan.Models
{
    public class DRREPLY
    {
        public string ClientCode { get; set; }
        public string ClaimInfoId { get; set; }
        public string CreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string token { get; set; }

    }
}
