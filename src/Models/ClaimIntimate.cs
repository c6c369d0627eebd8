/*
 * Claim data shapes with no behavior: ClaimIntimationModel gathers patient, hospital, date,
 * estimate, policy, device and bank fields into one request, ClaimType and ClaimCategory carry
 * policy and card keys, small types hold single results such as a cover, balance, address or claim
 * number, and ClaimUpdate carries a claim number with client and user ids.
 */
using System;

namespace JalsaVan.Models
{
    public class ClaimIntimationModel
    {
        public string vchCardID { get; set; }
        public string vchPatientName { get; set; }
        public string vchClaimType { get; set; }
        public string vchHospitalName { get; set; }
        public string vchContactNo { get; set; }
        /// <summary>
        /// Nullable, so an unset dtDOA or dtDOD stays null instead of defaulting to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? dtDOA { get; set; }
        public DateTime? dtDOD { get; set; }
        public string ailment { get; set; }
        public string vchEmail { get; set; }
        /// <summary>
        /// A double, so an unset estimate reads as 0 rather than null.
        /// </summary>
        public double mnyEstimatedAmt { get; set; }

        public int intnspid { get; set; }

        public string token { get; set; }
        public string HospitalCode { get; set; }
        public string ClaimCategory { get; set; }
        public string OtherHospitalContactNo { get; set; }
        public string Platform { get; set; }
        public string LOBCode { get; set; }
        public string PolicyTypeCode { get; set; }
        public string CoverCode { get; set; }
        public string CardNo { get; set; }
        public string MemberCode { get; set; }
        public string UserID { get; set; }
        public string DeviceId { get; set; }

        public string PolicyNumber { get; set; }
        public string HospiAddress { get; set; }
        public int enumIsOther { get; set; }

        public string vchBankName { get; set; }
        public string vchBankBranch { get; set; }
        public string vchMICRCode { get; set; }
        public string vchIFSCCode { get; set; }
        public string vchAccountNumber { get; set; }
        public string vchAccountType { get; set; }
    }

    public class ClaimType
    {
        /// <summary>
        /// Nullable, so a missing PolicyInfoId stays null instead of 0.
        /// </summary>
        public int? PolicyInfoId { get; set; }
        public string CardNo { get; set; }
        public string token { get; set; }
        public string CardId { get; set; }
    }

    public class ClaimCategory
    {
        public int? PolicyInfoId { get; set; }
        public string CardNo { get; set; }
        /// <summary>
        /// Spelled Token with a capital T, unlike the lowercase token on ClaimType and ClaimUpdate,
        /// so a name-based serializer emits a different field name here.
        /// </summary>
        public string Token { get; set; }
        public string CardId { get; set; }
        public string CoverCode { get; set; }
    }

    public class ClaimCategoryDetails
    {
        public string vchCoverDesc { get; set; }
        public string vchCoverCode { get; set; }
        public string vchCoverType { get; set; }
    }

    public class BalanceSumIns
    {
        /// <summary>
        /// Nullable, so an absent balance stays null instead of reading as 0.
        /// </summary>
        public double? mnyBalSI { get; set; }
    }

    public class ClaimIntimationResponseModel
    {
        public string ClaimNo { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class HospitalAddressModel
    {
        public string vchAddress { get; set; }
    }

    public class ClaimUpdate
    {
        public string ClientCode { get; set; }

        public string ClaimNumber { get; set; }
        public string UserId { get; set; }
        public string token { get; set; }
    }
}
