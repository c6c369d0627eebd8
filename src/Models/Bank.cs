/*
 * Bank and branch lists for a claim's bank details: the lists come wrapped in BankNameResponse and
 * BankBranchResponse, and SearchBankRequest carries search text, card, token and bank code.
 */
using System.Collections.ObjectModel;

namespace JalsaVan.Models
{
    public class BankName
    {
        public int intMstBankId { get; set; }
        public string vchMstBankCode { get; set; }
        public string vchMstBankName { get; set; }
    }

    public class BankNameResponse
    {
        public ObservableCollection<BankName> BankNameList { get; set; }
    }

    public class BankBranch
    {
        public int intBankIFSCId { get; set; }
        public string vchBranch { get; set; }
        public string vchIFSC { get; set; }
        public string vchMICRNo { get; set; }
        public string vchCity { get; set; }
    }

    public class BankBranchResponse
    {
        /// <summary>
        /// An observable collection, so a view bound to it sees items added or removed later.
        /// </summary>
        public ObservableCollection<BankBranch> BankBranchNameList { get; set; }
    }

    public class SearchBankRequest
    {
        public string SearchTxt { get; set; }
        public string CardID { get; set; }
        public string token { get; set; }
        public string BankCode { get; set; }
    }
}
