/*
 * The login sends a user id and password; the answer carries the session's card id, token, member
 * type, group, employee number and policy details.
 */
namespace JalsaVan.Models
{
    public class LoginApiRequestModel
    {
        public string UID { get; set; }
        public string UserPass { get; set; }
    }

    /// <summary>An empty status means the login went through; otherwise MSGCODE says why not.</summary>
    public class LoginApiResponseModel
    {
        public string status { get; set; }
        public string MSGCODE { get; set; }
        public string CardId { get; set; }
        public string vchTokenNumber { get; set; }
        public string Type { get; set; }
        public string vchCorporateGroupID { get; set; }
        public string vchemployeenumber { get; set; }
        public string PolicyInfoId { get; set; }
        /// <summary>
        /// PolicyCount is the only int here; every other field, ids included, is text.
        /// </summary>
        public int PolicyCount { get; set; }
        public string InsurerId { get; set; }
        public string PerposerName { get; set; }
        public string PolicyNo { get; set; }
        public string ProductName { get; set; }
    }
}
