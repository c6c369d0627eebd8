/*
 * Data shapes for dependents and related account requests: relation and gender lookup entries,
 * each list wrapped in its own response type, an age result, request bodies for saving, deleting
 * or submitting dependents, changing passwords, claim logs, contact updates and pre/post entries,
 * and the DependentDetail and NaturalDependent rows used for listing. None of the types has logic,
 * so callers set every field; int, double and bool fields read 0 or false when left unset, and
 * reference fields read null.
 */
using System;
using System.Collections.Generic;

namespace JalsaVan.Models
{
    /// <summary>
    /// Pairs a display text with its code; the same type fills the general, natural and parent
    /// relation lists below.
    /// </summary>
    public class Relation
    {        
        public string vchRelation { get; set; }
        public string vchRelationCode { get; set; }
    }

    public class RelationResponse
    {

        /// <summary>
        /// Uses the fully qualified ObservableCollection name because only System and
        /// System.Collections.Generic are imported here.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Relation> RelationList { get; set; }
    }
    public class NaturalRelationResponse
    {

        public System.Collections.ObjectModel.ObservableCollection<Relation> NaturalRelationList { get; set; }
    }
    public class ParentRelationResponse
    {

        public System.Collections.ObjectModel.ObservableCollection<Relation> ParentRelationList { get; set; }
    }
    /// <summary>
    /// GenderId is a string, so ids are compared as text, not as numbers.
    /// </summary>
    public class DependentGender
    {
        public string GenderId { get; set; }
        public string Gender { get; set; }
    }
    public class DependentGenderResponse
    {

        public System.Collections.ObjectModel.ObservableCollection<DependentGender> DependentGenderList { get; set; }
    }
    public class NaturalDependentGenderResponse
    {

        public System.Collections.ObjectModel.ObservableCollection<DependentGender> NaturalGenderList { get; set; }
    }
    public class DependentParentGenderResponse
    {

        public System.Collections.ObjectModel.ObservableCollection<DependentGender> ParentGenderList { get; set; }
    }

    public class AgeData
    {
        public int Age { get; set; }
    }

    /// <summary>
    /// Data is a reference that stays null unless filled, so reading Data.Age on such a response
    /// throws NullReferenceException.
    /// </summary>
    public class AgeResponse
    {
        public string Status { get; set; }
        public AgeData Data { get; set; }
    }

    /// <summary>
    /// Generic Message and Status pair, both kept as strings.
    /// </summary>
    public class Common
    {
        public string Message { get; set; }
        public string Status { get; set; }
    }


    /// <summary>
    /// Request to save one dependent: Age is an int while DateofBirth and DateOfMarraige travel as
    /// strings, so their format is whatever the caller writes; the Parent_* amounts, mnySuminsured
    /// and mnyTopUpSI are doubles that read 0 when unset, and Attachment with Attachment_FileName
    /// carry a file beside the record.
    /// </summary>
    public class SaveDependent
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string Relationship { get; set; }
        public string Gender { get; set; }
        public int Age { get; set; }
        public string DateofBirth { get; set; }
        public string intcreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string DateOfMarraige { get; set; }
        public string DependentName { get; set; }
        public string vchselfremark { get; set; }
        public string vchRelationCode { get; set; }
        public string DependentId { get; set; }
        public string BtnName { get; set; }
        public double mnySuminsured { get; set; }
        public double Parent_Premium { get; set; }
        public double Parent_GST { get; set; }
        public double Parent_Total { get; set; }
        public double mnyTopUpSI { get; set; }
        public string Attachment { get; set; }
        public string Attachment_FileName { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// Carries Password and OldPassword as plain strings alongside the card, token, profile id and
    /// IP address.
    /// </summary>
    public class ChangePassword
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string Password { get; set; }       
        public string ClientProfileId { get; set; }
        public string OldPassword { get; set; }
        public string vchIPAddress { get; set; }
    }

    public class ClaimLogData
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string strMode { get; set; }
        public string ClaimNo { get; set; }
        public string MobileNo { get; set; }
        public string RelationwithPatient { get; set; }
    }



    public class UpdateEmailMobileNo
    {
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string MobileNo { get; set; }
        public string EmailID { get; set; }
        public string UpdateCategory { get; set; }
        public string ClientCode { get; set; }
    }


    /// <summary>
    /// Every field, the ids and mnyEstimatedAmt included, is a string, so numeric formatting is
    /// left to the caller.
    /// </summary>
    public class PrePost
    {
        public string intClaimInfoId { get; set; }
        public string intCreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string vchDCNNumber { get; set; }
        public string mnyEstimatedAmt { get; set; }
        public string vchContactNumber { get; set; }
        public string vchEmailDetails { get; set; }
        public string vchClientCode { get; set; }
        public string vchTokenNo { get; set; }
    }

    /// <summary>
    /// Holds one TopUpFlag int; TopUpResponse lists these under a property that shares this type's
    /// name, which C# resolves by context.
    /// </summary>
    public class ValiDateIsTopUp
    {
        public int TopUpFlag { get; set; }
    }
    public class TopUpResponse
    {
        public List<ValiDateIsTopUp> ValiDateIsTopUp { get; set; }
    }
    /// <summary>
    /// One dependent row for listing: mnySuminsured, Premium, TopUp_SumInsured, TopUp_GST and
    /// TotalTopUp_Premium are doubles, dtPolStrtdate stays a string, and IsEdit and IsDelete are
    /// plain booleans with no link to the enum fields.
    /// </summary>
    public class DependentDetail
    {        
        public int DependentId { get; set; }
        public string Relationship { get; set; }
        public string DependentName { get; set; }
        public string DateOfMarraige { get; set; }
        public string DateofBirth { get; set; }
        public int Age { get; set; }
        public string Gender { get; set; }
        public string vchClientCode { get; set; }
        public int enumIsVerified { get; set; }
        public string vchselfremark { get; set; }
        public int enumiswithoutself1 { get; set; }
        public int intdepependentuploaded { get; set; }
        public int intPolicyEndorsementId { get; set; }
        public double mnySuminsured { get; set; }
        public double Premium { get; set; }
        public double TopUp_SumInsured { get; set; }
        public int enumTopUPPremium { get; set; }
        public double TopUpPremium { get; set; }
        public string dtPolStrtdate { get; set; }
        public int enumisrdpolvarint { get; set; }
        public bool IsTopupPremium { get; set; }
        public double TopUp_GST { get; set; }
        public double TotalTopUp_Premium { get; set; }
        public bool IsEdit { get; set; }
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// Close to DependentDetail but typed differently: dtPolStrtdate and dtPolStrtdate1 are
    /// DateTime, TopUp_SumInsured and TopUpPremium are strings, the premium and GST doubles are
    /// absent, and DepUpload, vchFileName, vchDisclaimerNDA and IsViewFile are added, so values
    /// cannot be copied between the two without conversion.
    /// </summary>
    public class NaturalDependent
    {        
        public int DependentId { get; set; }
        public string Relationship { get; set; }
        public string DependentName { get; set; }
        public string DateOfMarraige { get; set; }
        public string DateofBirth { get; set; }
        public int Age { get; set; }
        public string Gender { get; set; }
        public string vchClientCode { get; set; }
        public int enumIsVerified { get; set; }
        public string vchselfremark { get; set; }
        public int enumiswithoutself1 { get; set; }
        public int intdepependentuploaded { get; set; }
        public int intPolicyEndorsementId { get; set; }
        public DateTime dtPolStrtdate { get; set; }
        public int enumisrdpolvarint { get; set; }
        public string TopUp_SumInsured { get; set; }
        public int enumTopUPPremium { get; set; }
        public string TopUpPremium { get; set; }
        public DateTime dtPolStrtdate1 { get; set; }
        public bool IsTopupPremium { get; set; }
        public int DepUpload { get; set; }
        public string vchFileName { get; set; }
        public string vchDisclaimerNDA { get; set; }
        public bool IsViewFile { get; set; }
        public bool IsEdit { get; set; }
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// Delete ("D") and final submit ("V") request for a dependent list.
    /// </summary>
    public class DependentData
    {
        public string CardId { get; set; }
        public string token { get; set; }
        public int DependentId { get; set; }
        /// <summary>
        /// Flag and Flag1 are free strings; nothing in the type limits them to the letters named
        /// above.
        /// </summary>
        public string Flag { get; set; }
        public string Flag1 { get; set; }
        public string intcreatedBy { get; set; }
        public string vchIPAddress { get; set; }
    }

    /// <summary>
    /// Holds DependentDetail rows only; no type here wraps NaturalDependent.
    /// </summary>
    public class DependentResponse
    {      
        public System.Collections.ObjectModel.ObservableCollection<DependentDetail> DependentList { get; set; }
    }
}
