/*
 * Fetches location lists step by step: countries, then provinces for a country code, then cities
 * for a province code.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.Geography;

    public interface IGeographyService
    {
        Task<Result<CountryListResponse>> GetCountriesAsync();

        Task<Result<ProvinceListResponse>> GetProvincesAsync(string countryCode);

        Task<Result<CityListResponse>> GetCitiesAsync(string provinceCode);
    }
}
