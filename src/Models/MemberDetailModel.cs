/*
 * Declares the wrapper in the JalsaVan namespace and the member it lists in JalsaVan.Models, so
 * callers need both namespaces.
 */
using System.Collections.Generic;
using JalsaVan.Models;

namespace JalsaVan
{
    /// <summary>The insured members of the logged-in policy (ViewMember).</summary>
    public class MemberDetailModel
    {
        /// <summary>
        /// Inside JalsaVan.Models, the name MemberDetailModel finds the namespace
        /// JalsaVan.Models.MemberDetailModel before this class, so code there must write
        /// JalsaVan.MemberDetailModel.
        /// </summary>
        public List<Member> Member { get; set; }
    }
}

namespace JalsaVan.Models
{
    public class Member
    {
        public string Name { get; set; }
        /// <summary>
        /// Age and CId are int and SumInsured is a double; dates, card numbers and account numbers
        /// are text.
        /// </summary>
        public int Age { get; set; }
        public string vchRelation { get; set; }
        public double SumInsured { get; set; }
        public string CardNo { get; set; }
        public string MemberCode { get; set; }
        public string PId { get; set; }
        public int CId { get; set; }
        public string Type { get; set; }
        public string PolicyNo { get; set; }
        public string PolicyStartDate { get; set; }
        public string PolicyEndDate { get; set; }
        public string MemberEnrtyDate { get; set; }
        public string MemberExitDate { get; set; }
        public string MobileNo { get; set; }
        public string EmailID { get; set; }
        public string vchBeneficiaryType { get; set; }
        public string vchBankName { get; set; }
        public string vchBankBranch { get; set; }
        public string vchIFSCCode { get; set; }
        public string vchMICRCode { get; set; }
        public string vchAccountNumber { get; set; }
        public string vchAccountType { get; set; }
    }
}
