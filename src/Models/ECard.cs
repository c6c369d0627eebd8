/*
 * Data shapes for wellness access, saved URLs and e-cards: Wellness and SaveURLData carry keys,
 * tokens and a URL with a salt, CommonResponse returns a code with a message, ECardMemberModel
 * holds one member's card and policy details, and CardDetails lists ECardModel card-number and
 * name pairs.
 */
using Prism.Services;
using System.Collections.Generic;

namespace JalsaVan.Models
{
    public class Wellness
    {
        public string App { get; set; }
        public string ModuleType { get; set; }       
        public string SecureIVKey { get; set; }
        public string Token { get; set; }
    }
    public class SaveURLData
    {
        public string CardID { get; set; }
        public string token { get; set; }      
        public string URL { get; set; }
        public string Salt { get; set; }
    }

    public class CommonResponse
    {
        /// <summary>
        /// Code is an int here, while EncryptPasswordResponseModel keeps its code as a string, so
        /// the two response shapes are not interchangeable.
        /// </summary>
        public int Code { get; set; }
        public string Message { get; set; }
    }


    /// <summary>
    /// Age and intClientId are ints that read 0 when unset, while PolicyFrom and PolicyUpto stay
    /// strings in whatever format they arrive.
    /// </summary>
    public class ECardMemberModel
    {        
        public string insurerName { get; set; }
        public int intClientId { get; set; }
        public string Name { get; set; }
        public int Age { get; set; }
        public string Sex { get; set; }        
        public string Relation { get; set; }
        public string CardNo { get; set; }
        public string PolicyFrom { get; set; }
        public string PolicyUpto { get; set; }
        public string PhotoPath { get; set; }
        public string PolicyNumber { get; set; }
        public string InsuredName { get; set; }
        public string CardURL { get; set; }
    }

    public class ECardModel
    {       
        public string CardNo { get; set; }
        public string Name { get; set; }        
    }

    public class CardDetails
    {
        public List<ECardModel> ECard { get; set; }
    }
}
