/*
 * Choices for the hospital search, each a state, city or hospital id with its name, plus one
 * hospital's address and contact details. Every field is a string, ids included.
 */
namespace JalsaVan.Models
{
    public class StateModel
    {
        public string StateId { get; set; }
        public string State_Name { get; set; }
    }

    public class CityModel
    {
        public string CityId { get; set; }
        public string CityName { get; set; }
    }

    /// <summary>A hospital of a search (hospital search page, claim intimation).</summary>
    public class HospitalModel
    {
        public string NspId { get; set; }
        public string Name { get; set; }
    }

    public class HospitalDetails
    {
        public string HospitalName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PhoneNumberDialerCode { get; set; }
        public string ContactNumberBumber { get; set; }
        public string Fax { get; set; }
    }
}
