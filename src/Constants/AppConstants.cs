/*
 * Builds each server address from one base address that is read once, when the class is first
 * used, from the JALSAVAN_API_URL environment variable, with a local address as the fallback.
 * BaseUrl adds a trailing '/' when it is missing, so the derived addresses and the relative api
 * paths can be appended straight after it. The api paths carry no base of their own. RestClient's
 * HttpClient has no base address either, so a path must be joined to FG_BaseURl before any call.
 * Changing the variable after first use has no effect until the app restarts.
 */
using System;

namespace JalsaVan.Constants
{
    /// <summary>
    /// Server addresses and the path of each call. A path that the callers follow directly with a
    /// value ends with '/'; one that they follow with "/" + value does not.
    /// </summary>
    public static class AppConstants
    {
        // The insurer's server; JALSAVAN_API_URL points the app at another one.
        public static readonly string FG_BaseURl = BaseUrl(Environment.GetEnvironmentVariable("JALSAVAN_API_URL") ?? "http://127.0.0.1:5080/");
        /// <summary>
        /// These read FG_BaseURl, so they must stay below it, because static field initializers run
        /// in text order. Moved above it, they would read null, leaving these two null and
        /// UPLOADED_FILE_URL just "UploadedFiles/".
        /// </summary>
        public static readonly string FG_CLAIM_FORM_UPLOAD = FG_BaseURl;
        public static readonly string DOWNLOADECARD = FG_BaseURl;
        public static readonly string UPLOADED_FILE_URL = FG_BaseURl + "UploadedFiles/";
        public static readonly string FG_WEB_MEMBER_PROFILE_URL = FG_BaseURl + "MemberProfile";
        public static readonly string CLAIM_FORM_PROCESSID = "1";

        // Outside services whose real values are not part of this code: placeholders.
        public static readonly string WellnessMobileAppLaunchBaseUrl = "https://wellness.invalid/launch?id=";
        public static readonly string Sec_unique_id = "UNIQUE_ID";
        public static readonly string Sec_authentication_key = "AUTHENTICATION_KEY";
        public static readonly string Sec_token_id = "TOKEN_ID";
        public static readonly string Sec_user_country_code = "91";

        // Login and home
        public static readonly string EncryptData = "api/Login/EncryptData/";
        /// <summary>
        /// A path without a trailing '/' is used as it stands, or with "/" + value when a value
        /// follows: "api/X" with "/" + "7" gives "api/X/7". Adding a '/' to such a path would give
        /// "api/X//7".
        /// </summary>
        public static readonly string AuthUserName = "api/Login/AuthUserName";
        public static readonly string PolicyList = "api/Login/PolicyList";
        public static readonly string SetAccountToken = "api/Login/SetAccountToken";
        public static readonly string ViewMember = "api/Member/ViewMember/";
        public static readonly string Notification = "api/Home/Notification";
        public static readonly string AppUpdate = "api/Home/AppUpdate/";
        public static readonly string FirstTime_PasswordChanged = "api/Home/FirstTimePasswordChanged";
        public static readonly string SystemDowntime = "api/Home/SystemDowntime";
        public static readonly string CheckClaim = "api/Home/CheckClaim";
        public static readonly string WellnessLog = "api/Home/WellnessLog";

        // Profile
        public static readonly string ViewProfile = "api/Member/ViewProfile/";
        public static readonly string ChangesPassword = "api/Member/ChangesPassword";
        public static readonly string SendOTP = "api/Member/SendOTP";
        public static readonly string UpdateEmailMobileNo = "api/Member/UpdateEmailMobileNo";

        // Enrolment
        public static readonly string En_GetEnrollmentFlag = "api/Enrollment/EnrollmentFlag";
        public static readonly string En_DependentList = "api/Enrollment/DependentList";
        public static readonly string En_GetRelation = "api/Enrollment/Relation";
        public static readonly string En_Gender = "api/Enrollment/Gender";
        public static readonly string En_Age = "api/Enrollment/Age";
        /// <summary>
        /// En_topup and En_TopUp differ only in letter case, which C# keeps apart: En_topup is the
        /// IsTopUp path and En_TopUp is the TopUpPremium path.
        /// </summary>
        public static readonly string En_topup = "api/Enrollment/IsTopUp";
        public static readonly string En_AddEditDependentDetails = "api/Enrollment/AddEditDependent";
        public static readonly string En_DeleteDepentent = "api/Enrollment/DeleteDependent";
        public static readonly string En_DependentFinal = "api/Enrollment/DependentFinal";
        public static readonly string En_NaturalDependentList = "api/Enrollment/NaturalDependentList";
        public static readonly string En_NaturalRelation = "api/Enrollment/NaturalRelation";
        public static readonly string En_NaturalGender = "api/Enrollment/NaturalGender";
        public static readonly string En_AddEditNaturalDependentDetails = "api/Enrollment/AddEditNaturalDependent";
        public static readonly string En_DeleteNaturalDependent = "api/Enrollment/DeleteNaturalDependent";
        public static readonly string En_NaturalDependentFinal = "api/Enrollment/NaturalDependentFinal";
        public static readonly string En_ParentDependentList = "api/Enrollment/ParentDependentList";
        public static readonly string En_GetParentRelation = "api/Enrollment/ParentRelation";
        public static readonly string En_ParentGender = "api/Enrollment/ParentGender";
        public static readonly string En_ParentSI = "api/Enrollment/ParentSI";
        public static readonly string En_Premium = "api/Enrollment/Premium";
        public static readonly string En_PremiumRate = "api/Enrollment/PremiumRate";
        public static readonly string En_AddEditParentDependentDetails = "api/Enrollment/AddEditParentDependent";
        /// <summary>
        /// En_SI is the TopUpSI path and SIDetail is the TopUpDetail path, though neither name says
        /// top-up.
        /// </summary>
        public static readonly string En_SI = "api/Enrollment/TopUpSI";
        public static readonly string SIDetail = "api/Enrollment/TopUpDetail";
        public static readonly string En_TopUp = "api/Enrollment/TopUpPremium";
        public static readonly string En_TopUpSave = "api/Enrollment/TopUpSave";
        public static readonly string En_TopUpFinal = "api/Enrollment/TopUpFinal";

        // E-card, forms, benefits
        public static readonly string ECard = "api/ECard/ECard/";
        public static readonly string ECardMember = "api/ECard/ECardMember/";
        public static readonly string SaveEncriptURL = "api/ECard/SaveEncriptURL";
        public static readonly string DownloadForm = "api/Forms/DownloadForm";
        public static readonly string PolicyBenefit = "api/Forms/PolicyBenefit";

        // Hospitals, branches, escalation
        public static readonly string State = "api/Hospital/State/";
        /// <summary>
        /// These hospital lookups end with '/' and take their value directly; their names start
        /// with ClaimInvestigation, but they point at api/Hospital paths.
        /// </summary>
        public static readonly string ClaimInvestigationCity = "api/Hospital/City/";
        public static readonly string ClaimInvestigationHospital = "api/Hospital/Hospital/";
        public static readonly string ClaimInvestigationHospitalAddress = "api/Hospital/HospitalAddress/";
        public static readonly string HospitalDetails = "api/Hospital/HospitalDetails/";
        public static readonly string BranchSearchDetails = "api/Branch/BranchSearch/";
        public static readonly string BranchStateDetails = "api/Branch/BranchDetails/";
        public static readonly string EsclationDetail = "api/Branch/EscalationDetail/";

        // Claim intimation
        public static readonly string CalimCategory = "api/Claim/ClaimCategory";
        public static readonly string BalanceSumInsured = "api/Claim/BalanceSumInsured";
        public static readonly string ClaimInvestigationFormSubmit = "api/Claim/FormSubmit";
        public static readonly string ClaimStausUpdate = "api/Claim/StatusUpdate";
        /// <summary>
        /// BankName and BankBranch share their names with model types in JalsaVan.Models. Inside
        /// this class the simple names mean these strings, so code here that needs the types must
        /// qualify them.
        /// </summary>
        public static readonly string BankName = "api/Claim/BankName";
        public static readonly string BankBranch = "api/Claim/BankBranch";
        public static readonly string SaveClaimVerifiedLog = "api/Claim/SaveClaimVerifiedLog";

        // Track claim
        public static readonly string TackClaimPatientDetail = "api/TrackClaim/PatientDetail/";
        /// <summary>
        /// Both track-claim paths that take a value end with '/', so the value follows without a
        /// separator.
        /// </summary>
        public static readonly string TackClaimCardNoSelectMemb = "api/TrackClaim/ClaimDetail/";
        public static readonly string ClaimHistory = "api/TrackClaim/ClaimHistory";
        public static readonly string Claim_ClaimFormUpload = "api/TrackClaim/ClaimFormUpload";
        public static readonly string PrePostSave = "api/TrackClaim/PrePostSave";

        // Claim documents and billing
        public static readonly string En_DocumentType = "api/Document/DocumentType";
        public static readonly string GetDocumentCheckList = "api/Document/DocumentCheckList";
        public static readonly string UploadFile = "api/Document/UploadFile";
        public static readonly string En_DRReply = "api/Document/DRReply";
        public static readonly string UploadedDocumentList = "api/Document/UploadedDocumentList";
        public static readonly string UploadedCheckList = "api/Document/UploadedCheckList";
        public static readonly string DeleteDocument = "api/Document/DeleteDocument";
        public static readonly string DeleteCheckList = "api/Document/DeleteCheckList";
        /// <summary>
        /// BillingDetails and BillingHead end with '/' and take their value directly; the other
        /// billing paths do not end with '/'.
        /// </summary>
        public static readonly string BillingDetails = "api/Billing/BillingDetails/";
        public static readonly string BillingHead = "api/Billing/BillingHead/";
        public static readonly string AddUpdateBill = "api/Billing/AddUpdateBill";
        public static readonly string DeleteBilling = "api/Billing/DeleteBilling";
        public static readonly string FinalSubmit = "api/Billing/FinalSubmit";

        static string BaseUrl(string url) => url.EndsWith("/") ? url : url + "/";
    }
}
