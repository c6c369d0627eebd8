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

    public class HospitalModel
    {
        public string NspId { get; set; }
        public string Name { get; set; }
    }
}
