/*
 * Plain data classes hold dependents, sum-insured choices, premium figures and a member's top-up,
 * with no behavior of their own. Each response class wraps a single collection or object, and the
 * single row types sit inside those wrappers. Nullable analysis is disabled, so reference
 * properties can stay null without warnings.
 */
#nullable disable
using System.Collections.ObjectModel;

namespace JalsaVan.Models;

    /// <summary>
    /// The list has no initializer, so it stays null until something assigns it.
    /// </summary>
    public class NaturalDependentResponse
   {
       public ObservableCollection<NaturalDependent> NaturalDependentList { get; set; }
    }
    /// <summary>
    /// One parent dependent row, combining personal details with that person's sum insured and
    /// premium figures.
    /// </summary>
    public class ParentDependent
   {
    public int DependentId { get; set; }
    public string Relationship { get; set; }
    public string DependentName { get; set; }
    /// <summary>
    /// Dates are kept as strings, so nothing here parses or checks their format.
    /// </summary>
    public string DateOfMarraige { get; set; }
    public string DateofBirth { get; set; }
    /// <summary>
    /// Age is stored next to DateofBirth, and no code here keeps the two consistent.
    /// </summary>
    public int Age { get; set; }
    public string Gender { get; set; }
    public string vchclientCode { get; set; }
    public bool enumIsVerified { get; set; }
    public string vchselfremark { get; set; }
    public int enumiswithoutself1 { get; set; }
    public int intdepependentuploaded { get; set; }
    public int intPolicyEndorsementId { get; set; }
    public double mnySuminsured { get; set; }
    public double Premium { get; set; }
    public double GST { get; set; }
    /// <summary>
    /// TotalPremium is a stored value, not derived from Premium and GST, so all three must be set
    /// together.
    /// </summary>
    public double TotalPremium { get; set; }
    public string dtPolStrtdate { get; set; }
    }
    public class DependentParentResponse
   {
       public ObservableCollection<ParentDependent> ParentDependentList { get; set; }
    }
    public class SumInsured
    {
        /// <summary>
        /// This is an int while SumInsuredParent.mnySuminsured is a double, so a top-up sum with a
        /// fraction cannot be held here.
        /// </summary>
        public int TopUp_SumInsured { get; set; }
    }
    public class SumInsuredParent
   {
        public double mnySuminsured { get; set; }
    }

    public class SIResponse
    {
        public ObservableCollection<SumInsured> SumInsuredList { get; set; }
    }
    public class ParentSIResponse
    {
    public ObservableCollection<SumInsuredParent> ParentSumInsuredList { get; set; }
    }

    public class ParentPremiumBySI
    {
        public double Parent_Premium { get; set; }
        public double Parent_GST { get; set; }
        public double Parent_Total { get; set; }
    }
    public class ParentPremiumsSIResponse
    {
        /// <summary>
        /// Unlike the ObservableCollection wrappers above, a List raises no change notifications
        /// for bound views.
        /// </summary>
        public List<ParentPremiumBySI> ParentPremiumsBySI { get; set; }
    }

    /// <summary>
    /// One row of the parent premium rate table: a sum insured and the premium of each age band.
    /// </summary>
    public class ParentPremium
    {
        public double mnySuminsured { get; set; }
        public double AG013 { get; set; }
        public double AG014 { get; set; }
        public double AG015 { get; set; }
        public double AG016 { get; set; }
        public double AG017 { get; set; }
        public double AG024 { get; set; }
        public double AG025 { get; set; }
        public double AG026 { get; set; }
        public double AG027 { get; set; }
    }
    public class ParentPremiumResponse
    {
        public List<ParentPremium> ParentPremiumList { get; set; }
    }

    public class PremiumValueBySI
    {
        public double TopUp_Premium { get; set; }
        public double TopUp_GST { get; set; }
        public double TotalTopUp_Premium { get; set; }
    }
    public class TopUpSIResponse
    {
        public List<PremiumValueBySI> PremiumValueBySI { get; set; }
    }

    /// <summary>
    /// The member's saved top-up; TopUpSI is 0 when there is none.
    /// </summary>
    public class SIDetailData
    {
        public int TopUpSI { get; set; }
        public double TopUpPremium { get; set; }
        public double TopUp_GST { get; set; }
        public double TotalTopUp_Premium { get; set; }
        /// <summary>
        /// This is an int flag rather than a bool, so any value it carries is kept as given.
        /// </summary>
        public int TopUpFinalSubmitted { get; set; }
    }
    public class SIDetailResponse
    {
        public SIDetailData Data { get; set; }
    }

    /// <summary>
    /// Top-up save and final submit request.
    /// </summary>
    public class SaveTopUP
    {
        public string vchclientcode { get; set; }
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string intcreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        /// <summary>
        /// This is an int, like SumInsured.TopUp_SumInsured, so a chosen sum from that list fits
        /// without conversion.
        /// </summary>
        public int mnyTopUpSI { get; set; }
        public string enumTopUPPremium { get; set; }
        public double TopUpPremium { get; set; }
        public double TopUp_GST { get; set; }
        public double TotalTopUp_Premium { get; set; }
        /// <summary>
        /// This uses the same int form as SIDetailData.TopUpFinalSubmitted, which lets the saved
        /// flag be copied straight across.
        /// </summary>
        public int intTopUpFinalSubmitted { get; set; }
    }
