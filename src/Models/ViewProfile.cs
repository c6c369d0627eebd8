using System.Collections.Generic;

namespace JalsaVan.Models
{
    /// <summary>The one row of the profile page: the proposer and the policy with its permissions.</summary>
    public class ViewProfile
    {
        public string ProposerName { get; set; }
        public string PolicyNo { get; set; }
        public bool isEnrollment { get; set; }
        public bool isDependent { get; set; }
        public bool isParentDependent { get; set; }
        public bool isNaturalDependent { get; set; }
        public bool isTopUpDependent { get; set; }
    }

    /// <summary>Each flag is "Show" when the member may open that enrolment page.</summary>
    public class EnrollementFlag
    {
        public string DependentFlag { get; set; }
        public string ParentFlag { get; set; }
        public string NaturalFlag { get; set; }
        public string TopUpFlag { get; set; }
    }

    public class EnrollmentResponse
    {
        public List<EnrollementFlag> EnrollementFlagList { get; set; }
    }

    /// <summary>One policy of the member (ViewProfile).</summary>
    public class Policy
    {
        public string InsuredName { get; set; }
        public string Product { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyFrom { get; set; }
        public string PolicyUpto { get; set; }
        public string SumInsured { get; set; }
        public string mnyBalSI { get; set; }
        public string vchPolicyTypeCode { get; set; }
        public bool isGroup { get; set; }
        public string PolicyCopyURL { get; set; }
    }

    public class PolicyDetailModel
    {
        public List<Policy> Policy { get; set; }
    }
}
