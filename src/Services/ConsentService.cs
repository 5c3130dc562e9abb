/*
 * Sends a user's three consent answers to the privacy API as a single settings request and reports
 * the outcome as a bool. The constructor builds a client on the main API address with a 30 second
 * timeout. GetAccessToken from the base class supplies the token for each call.
 */
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.Dtos;
using ApplicationModels.Models.Privacy;
using ApplicationModels.StorageDto;
using Refit;
using Services.RestClient;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Services
{
    public class ConsentService : RestClientBase, IConsentService
    {
        private readonly IPrivacyApi _api;

        public ConsentService(IUserRepository userRepository, IEnvironmentStorage storage)
            : base(userRepository, storage)
        {
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(BaseAddressApiServer),
                Timeout = TimeSpan.FromSeconds(30)
            };
            _api = RestService.For<IPrivacyApi>(httpClient, ApiSettings);
        }

        public async Task<bool> SetConsentInformationAsync(ConsentDto consent, int userId)
        {
            // The user's answers as privacy items 1 to 3: marketing and offers, device improvement, the consent agreement.
            var answers = new[] { consent.MarketingAndOffers, consent.DeviceImprovement, consent.ConsentAgreement };
            var request = new UserSettingConfigurationItemRequest
            {
                List = answers.Select((answer, i) => new PrivacyItem { PrivacyId = i + 1, CanUsed = answer, CanStored = answer }).ToList()
            };
            try
            {
                // Any failure, whether a timeout, a server error or something else, is caught
                // below and becomes false, so the cause does not reach the caller.
                await _api.ConfigureUserSettingsPrivacy(PrivacyAppId, GetAccessToken(), request);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<ConsentDto> GetConsentInformationAsync(int userId)
        {
            throw new NotImplementedException();
        }
    }
}
