#nullable disable
using System.Collections.ObjectModel;

namespace JalsaVan.Models;

    /// <summary>
    /// Newtonsoft.Json binds these properties by name, so a rename silently leaves that field at
    /// its default instead of failing.
    /// </summary>
    public class NaturalDependentResponse
   {
       /// <summary>
       /// Null, not empty, when the reply omits the list; callers must check before binding.
       /// </summary>
       public ObservableCollection<NaturalDependent> NaturalDependentList { get; set; }
    }
    public class ParentDependent
   {
    public int DependentId { get; set; }
    public string Relationship { get; set; }
    public string DependentName { get; set; }
    public string DateOfMarraige { get; set; }
    public string DateofBirth { get; set; }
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
    public double TotalPremium { get; set; }
    /// <summary>
    /// Dates stay as the service's strings; nothing here parses them.
    /// </summary>
    public string dtPolStrtdate { get; set; }
    }
    public class DependentParentResponse
   {
       public ObservableCollection<ParentDependent> ParentDependentList { get; set; }
    }
    public class SumInsured
    {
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
