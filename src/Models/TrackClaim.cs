using System.Collections.Generic;

namespace JalsaVan.Models
{
    /// <summary>One claim of a member (TackClaimPatientDetail).</summary>
    public class TrackClaimCardDetailResponse
    {
        public string claimNo { get; set; }
        public string ClaimType { get; set; }
        public bool isVerified { get; set; }
    }

    /// <summary>A claim type offered for a member: "R" Reimbursement or "C" Cashless.</summary>
    public class TrackClaimOptionsModel
    {
        public string ClaimOptionsID { get; set; }
        public string ClaimOptionsValue { get; set; }
        public Member objMember { get; set; }
    }

    /// <summary>One status change of a claim (ClaimHistory).</summary>
    public class ClaimHistory
    {
        public string ClaimUpdatedate { get; set; }
        public string imagename { get; set; }
        public string ClaimStatus { get; set; }
    }

    public class ClaimHistoryResponse
    {
        public List<ClaimHistory> ClaimProcessList { get; set; }
    }
}
