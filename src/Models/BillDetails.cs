/*
 * Bill record shapes: BillingDetails holds one expense line whose ids, amount, date and status are
 * all strings, beside a bool IsEditDelete, and BillDetailsResponse wraps a list of them.
 */
using System.Collections.ObjectModel;

namespace JalsaVan.Models
{
    public class BillingDetails
    {
        public string intClaimExpenseId { get; set; }
        public string intClaimExpenseBreakupId { get; set; }
        public string vchCoverType { get; set; }
        public string mnyBillAmount { get; set; }        
        public string vchCoverCode { get; set; }
        public string vchBillHead { get; set; }
        public string vchBillNo { get; set; }
        public string dtBillDate { get; set; }
        public string intFinalSubmitStatus { get; set; }
        public bool IsEditDelete { get; set; }
        public string vchExpenseTypeCode { get; set; }
    }
    public class BillDetailsResponse
    {
        /// <summary>
        /// An ObservableCollection raises change notifications when items are added or removed.
        /// </summary>
        public ObservableCollection<BillingDetails> BillList { get; set; }
    }
}
