/*
 * Refit calls that list countries, provinces and cities. All three POST the same GeographyRequest
 * JSON body with an Access-Token header and differ only in route and result type.
 */
using ApplicationModels.Models.Geography;
using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface IGeographyApi
    {
        [Post("/v2/geography/countries")]
        [Headers("Content-Type: application/json")]
        Task<CountryListResponse> GetGeographyLocationCountryListAsync([Body] GeographyRequest param, [Header("Access-Token")] string token);

        [Post("/v2/geography/provinces")]
        [Headers("Content-Type: application/json")]
        Task<ProvinceListResponse> GetGeographyLocationProvinceListAsync([Body] GeographyRequest param, [Header("Access-Token")] string token);

        [Post("/v2/geography/cities")]
        [Headers("Content-Type: application/json")]
        Task<CityListResponse> GetGeographyLocationCityListAsync([Body] GeographyRequest param, [Header("Access-Token")] string token);
    }
}
