/*
 * Bill request body carrying card, token and claim keys with bill head, number, date and amount;
 * the amount and ids travel as strings, while BillDate and CreatedDate are DateTime values and
 * FinalSubmitStatus is an int.
 */
using System;

namespace JalsaVan.Models
{
    public class BillRequest
    {
        public string CardID { get; set; }
        public string token { get; set; }        
        public string ClaimInfoId { get; set; }
        public string BillHead { get; set; }
        public string BillNo { get; set; }
        public DateTime BillDate { get; set; }
        public string BillAmount { get; set; }        
        public string strMode { get; set; }
        public string ClaimExpenseBreakupId { get; set; }        
         public int FinalSubmitStatus { get; set; }        
         public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public string IPAddress { get; set; }

    }
}
