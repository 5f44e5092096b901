using System.Collections.Generic;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Country with optional divisions; when HasDivs is set, cities may sit under Divisions and not
    /// in Cities.
    /// </summary>
    public class POSCountryModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public string Prov { get; set; }
        public bool HasDivs { get; set; }
        public List<DivisionModel> Divisions { get; set; }
        public List<CityModel> Cities { get; set; }
    }

    public class DivisionModel
    {
        public int ID { get; set; }
        public int CountryID { get; set; }
        public string Name { get; set; }
        public List<CityModel> Cities { get; set; }
    }

    public class CityModel
    {
        public int ID { get; set; }
        /// <summary>
        /// ProvinceID points to DivisionModel.ID.
        /// </summary>
        public int ProvinceID { get; set; }
        public int CountryID { get; set; }
        public string Name { get; set; }
    }
}
