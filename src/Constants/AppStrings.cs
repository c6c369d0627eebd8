/*
 * Fixed wording that pages show in alerts, prompts and labels, kept in one static class so that a
 * change here reaches each page that reads the field.
 */
namespace JalsaVan.Constants
{
    /// <summary>Messages and labels shown by more than one page.</summary>
    public static class AppStrings
    {
        public static readonly string ACCOUNTMATCH = "Account Number and Re-Account Number do not match.";
        public static readonly string ADD = "ADD";
        /// <summary>
        /// Worded as a yes/no question, so it suits a confirm dialog with two answers rather than a
        /// one-button alert.
        /// </summary>
        public static readonly string ALERT_DEPENDENT = "Once submitted, the details cannot be changed. Do you want to submit?";
        public static readonly string BANKNAME = "Please select the Bank Name first.";
        public static readonly string BILLING = "Please proceed for billing.";
        public static readonly string Close = "Close";
        public static readonly string Fail = "Fail";
        public static readonly string FG_SUPPORT_EMAIL = "support@insurer.example";
        public static readonly string FILE_SAVED_FAIL = "File is not available.";
        public static readonly string MEMBER_DETAILS_NOT_AVAILABLE = "Member details are not available.";
        /// <summary>
        /// MessageSUCCESS and SUCCESS hold the same text but are separate fields, so editing one
        /// leaves the other, and the pages that use it, unchanged.
        /// </summary>
        public static readonly string MessageSUCCESS = "Success";
        public static readonly string NO_INTERNET_CONNECTION = "No internet connection.";
        public static readonly string NO_RECORD_FOUND = "No Record Found.";
        /// <summary>
        /// OK and Ok differ only in case, as do their texts; pick the one whose casing matches a
        /// page's other buttons.
        /// </summary>
        public static readonly string OK = "OK";
        public static readonly string Ok = "Ok";
        public static readonly string PERMISSION = "Permission is not allowed";
        public static readonly string PLEASE_SELECT_ATLEASTONE = "Please select at least one document.";
        public static readonly string PLEASE_SELECT_CLAIM_DOCUMENT = "Please select claim document.";
        public static readonly string PLEASE_SELECT_DOCUMENT_TYPE = "Please select document type.";
        public static readonly string PLEASE_SELECT_FILE = "Please select file.";
        public static readonly string Please_fill_the_required_data = "Please fill the required data.";
        public static readonly string Please_try_again = "Please try again.";
        public static readonly string PLEASE_UPLOAD_DOCUMENT_FIRST = "Please Upload Document First.";
        public static readonly string PLEASE_WAIT = "Please wait...";
        /// <summary>
        /// POCEED_BILLING is a short label, while BILLING is a full sentence with similar wording.
        /// </summary>
        public static readonly string POCEED_BILLING = "Proceed Billing";
        public static readonly string POLICY_COPY_NOT_AVAILABLE = "Policy copy is not available.";
        public static readonly string SOMETHING_WENT_WRONG = "Something went wrong.";
        /// <summary>
        /// These status texts are plain strings, so any comparison against them depends on exact
        /// spelling and case.
        /// </summary>
        public static readonly string STATUS_ADDITIONAL_DOCUMENT_REQUIRED = "Additional Document Required";
        public static readonly string STATUS_DEFICIENT = "Deficient";
        public static readonly string STATUS_Intimated = "Intimated";
        public static readonly string SUCCESS = "Success";
        public static readonly string SUCCESSFULLY_DETEDTED = "Successfully Deleted";
        public static readonly string UPDATE = "UPDATE";
        public static readonly string WELLNESS = "Wellness";
    }
}
