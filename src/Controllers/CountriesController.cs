/*
 * Converts the cached country list into POS country models for delivery contact addresses,
 * including each country's divisions and cities. GetDataAsync runs GetPOSCountries on a
 * thread-pool thread and logs, then wraps, any failure. mapToModel copies the country fields and
 * passes the nested lists to mapToDivisionModel and mapToCityModel. mapToCityModel is also used
 * for each division's own cities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Base;
using Logging;

using StandalonePOS.Models;
using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers
{
    public class CountriesController
    {
        public async Task<List<POSCountryModel>> GetDataAsync()
        {
            var countryList = new List<POSCountryModel>();
            try
            {
                countryList = await Task.Run(() =>
                {
                    return GetPOSCountries().ToList();
                });
                return countryList;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get app countries async: ", ex);
                throw new Exception("Could not get app countries async", ex);
            }
        }
        /// <summary>
        /// This method will return a list of Countries for Delivery Contact Address 
        /// </summary>
        /// <returns></returns>
        public static List<POSCountryModel> GetPOSCountries()
        {
            List<POSCountryModel> countryList = new List<POSCountryModel>();
            //Get countries
            List<SdlCountryModel> sdlCountries = SdlCache.Countries.ToList();
            if (sdlCountries != null)
            {
                // Countries keep the order they have in SdlCache.Countries, and none are sorted or
                // filtered out.
                foreach (SdlCountryModel sdlCountry in sdlCountries)
                {
                    countryList.Add(mapToModel(sdlCountry));
                }
            }
            return countryList;
        }

        private static POSCountryModel mapToModel(SdlCountryModel pCountry)
        {
            // Two fields are renamed here: ProvStateStr becomes Prov and HasDivisions becomes
            // HasDivs. Cities are mapped at the country level and again under each division, so a
            // city listed in both places appears in both lists as separate objects.
            return new POSCountryModel
            {
                ID = pCountry.ID,
                Name = pCountry.Name,
                Code = pCountry.Code,
                Prov = pCountry.ProvStateStr,
                HasDivs = pCountry.HasDivisions,
                Divisions = mapToDivisionModel(pCountry.Divisions),
                Cities = mapToCityModel(pCountry.Cities)
            };
        }

        private static List<DivisionModel> mapToDivisionModel(List<SdlDivisionModel> pDivisions)
        {
            List<DivisionModel> divisions = new List<DivisionModel>();
            // A null division list becomes an empty list, so the mapped Divisions is never null.
            if (pDivisions != null)
            {
                foreach (SdlDivisionModel sdlDivision in pDivisions)
                {
                    divisions.Add(new DivisionModel
                    {
                        ID = sdlDivision.ID,
                        CountryID = sdlDivision.CountryID,
                        Name = sdlDivision.Name,
                        Cities = mapToCityModel(sdlDivision.Cities)
                    });
                }
            }
            return divisions;
        }

        private static List<CityModel> mapToCityModel(List<SdlCityModel> pCities)
        {
            List<CityModel> cityList = new List<CityModel>();
            // As with divisions, null input gives an empty list, and each city is copied field by
            // field into a new CityModel.
            if (pCities != null)
            {
                foreach (SdlCityModel city in pCities)
                {
                    cityList.Add(new CityModel
                    {
                        ID = city.ID,
                        ProvinceID = city.ProvinceID,
                        CountryID = city.CountryID,
                        Name = city.Name
                    });
                }
            }
            return cityList;
        }
    }
}
