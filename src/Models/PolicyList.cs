/*
 * Lists the policies of a member who holds several. AccountToken sends a user id, and
 * AccountNewToken holds the new token number it gets back. These types sit in
 * JalsaVan.Models.MemberDetailModel, apart from the other models.
 */
using System.Collections.Generic;

namespace JalsaVan.Models.MemberDetailModel
{
    /// <summary>One policy of a member who holds several.</summary>
    public class PolicyList
    {
        public string ClientCode { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string PolicyInfoId { get; set; }
        public string PolicyNo { get; set; }
        public string PolicyType { get; set; }
        public string ProductName { get; set; }
    }

    public class PolicyListResponse
    {
        public List<PolicyList> PolicyList { get; set; }
    }

    public class AccountToken
    {
        public string UID { get; set; }
    }

    public class AccountNewToken
    {
        public string vchTokenNumber { get; set; }
    }
}
