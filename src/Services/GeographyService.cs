/*
 * Fetches country, province and city lists from the geography API through a Refit proxy and wraps
 * each reply or failure in a Result, so callers never receive an exception. The constructor builds
 * one HttpClient against BaseAddressApiServer with a 60-second timeout and keeps the proxy for all
 * three calls. Each call attaches GetAccessToken() from RestClientBase. The three methods share
 * one error mapping: an API error body with the token-refresh code becomes GeneralFail with an
 * expiry message, and other API errors become GeneralFail. Cancellations become TimeOut, and
 * anything else becomes Failed.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.DataResult;
using ApplicationModels.Error;
using ApplicationModels.Models;
using ApplicationModels.Models.Geography;
using ApplicationModels.Translation;
using Newtonsoft.Json;
using Refit;
using Services.RestClient;

namespace Services
{
    public class GeographyService : RestClientBase, IGeographyService
    {
        /// <summary>
        /// Refit proxy created once in the constructor and reused by every request, so all calls
        /// share the same HttpClient, base address and timeout.
        /// </summary>
        private readonly IGeographyApi _api;

        public GeographyService(IUserRepository userRepository, IEnvironmentStorage storage) : base(userRepository,
            storage)
        {
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(BaseAddressApiServer),
                Timeout = TimeSpan.FromSeconds(60),
            };
            // ApiSettings comes from RestClientBase, so the Refit options match the other services
            // built on that base.
            _api = RestService.For<IGeographyApi>(httpClient, ApiSettings);
        }

        public async Task<Result<CountryListResponse>> GetCountriesAsync()
        {
            try
            {
                // The country list takes no filter, so the request carries an empty param; the
                // province and city calls put their code argument in the same field.
                var resp = await _api.GetGeographyLocationCountryListAsync(new GeographyRequest
                    {
                        param = "",
                    }, GetAccessToken()
                );
                return new Result<CountryListResponse>(resp);
            }
            catch (ApiException ex)
            {
                try
                {
                    // The error body is parsed only to look for the token-refresh code; if the
                    // content is missing or is not an ErrorModel, the inner catch still yields
                    // GeneralFail with the exception message.
                    var errModel = JsonConvert.DeserializeObject<ErrorModel>(ex.Content);
                    if (errModel.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH) // ACCESS TOKEN EXPIRED
                        return new Result<CountryListResponse>(ResultType.GeneralFail, "Access token expired.");
                    return new Result<CountryListResponse>(ResultType.GeneralFail, ex.Message);
                }
                catch
                {
                    return new Result<CountryListResponse>(ResultType.GeneralFail, ex.Message);
                }
            }
            catch (TaskCanceledException)
            {
                // A request that exceeds the 60-second HttpClient timeout surfaces as
                // TaskCanceledException, so it is reported as TimeOut with the localized
                // connection-problem text rather than as a generic failure.
                return new Result<CountryListResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                // Catch order matters: this handler sees only failures that are neither API errors
                // nor cancellations, and marks them Failed.
                return new Result<CountryListResponse>(ResultType.Failed, ex.Message);
            }
        }

        public async Task<Result<ProvinceListResponse>> GetProvincesAsync(string countryCode)
        {
            try
            {
                // countryCode is passed through unchecked; a null or empty code goes to the API as
                // is, and any rejection comes back through the ApiException branch.
                var resp = await _api.GetGeographyLocationProvinceListAsync(new GeographyRequest
                    {
                        param = countryCode,
                    }, GetAccessToken()
                );
                return new Result<ProvinceListResponse>(resp);
            }
            catch (ApiException ex)
            {
                try
                {
                    var errModel = JsonConvert.DeserializeObject<ErrorModel>(ex.Content);
                    if (errModel.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH) // ACCESS TOKEN EXPIRED
                        return new Result<ProvinceListResponse>(ResultType.GeneralFail, "Access token expired.");
                    return new Result<ProvinceListResponse>(ResultType.GeneralFail, ex.Message);
                }
                catch
                {
                    return new Result<ProvinceListResponse>(ResultType.GeneralFail, ex.Message);
                }
            }
            catch (TaskCanceledException)
            {
                return new Result<ProvinceListResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<ProvinceListResponse>(ResultType.Failed, ex.Message);
            }
        }

        public async Task<Result<CityListResponse>> GetCitiesAsync(string provinceCode)
        {
            try
            {
                // Same flow as the province call, with the province code as the only parameter;
                // the result wrapping and error mapping are identical.
                var resp = await _api.GetGeographyLocationCityListAsync(new GeographyRequest
                    {
                        param = provinceCode,
                    }, GetAccessToken()
                );
                return new Result<CityListResponse>(resp);
            }
            catch (ApiException ex)
            {
                try
                {
                    var errModel = JsonConvert.DeserializeObject<ErrorModel>(ex.Content);
                    if (errModel.error.code == XLinkErrorCodes.ERROR_API_ACCESS_TOKEN_REFRESH) // ACCESS TOKEN EXPIRED
                        return new Result<CityListResponse>(ResultType.GeneralFail, "Access token expired.");
                    return new Result<CityListResponse>(ResultType.GeneralFail, ex.Message);
                }
                catch
                {
                    return new Result<CityListResponse>(ResultType.GeneralFail, ex.Message);
                }
            }
            catch (TaskCanceledException)
            {
                return new Result<CityListResponse>(ResultType.TimeOut, AppLanguage.ConnectionProblems);
            }
            catch (Exception ex)
            {
                return new Result<CityListResponse>(ResultType.Failed, ex.Message);
            }
        }
    }
}
