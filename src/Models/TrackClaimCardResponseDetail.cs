/*
 * Describes one claim row: numbers, ids, hospital, status, date and links as text, with the
 * claimed, settled and deducted amounts as double.
 */
namespace JalsaVan.Models
{
    /// <summary>One claim's details (TackClaimCardNoSelectMemb).</summary>
    public class TrackClaimCardResponseDetail
    {
        /// <summary>
        /// When no exact match exists, Newtonsoft matches JSON names to properties without regard
        /// to case. So ClaimNo here and claimNo in TrackClaimCardDetailResponse both bind a field
        /// spelled either way.
        /// </summary>
        public string ClaimNo { get; set; }
        public string CardNo { get; set; }
        public string DCNNo { get; set; }
        public string intClaimInfoId { get; set; }
        public string hospitalName { get; set; }
        public string Status { get; set; }
        public string RequestDate { get; set; }
        public double Amount { get; set; }
        public double SetteledAmount { get; set; }
        public double DeductedAmount { get; set; }
        public string LetterURL { get; set; }
        public string PolicyType { get; set; }
        public string productCode { get; set; }
        public string SchemeCode { get; set; }
        public string Image { get; set; }
        public string LabelCaption { get; set; }
    }
}
