using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.Dtos;
using ApplicationModels.Models.Privacy;
using ApplicationModels.StorageDto;
using Refit;
using Services.RestClient;
using System;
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
            return true;
        }

        public Task<ConsentDto> GetConsentInformationAsync(int userId)
        {
            throw new NotImplementedException();
        }
    }
}
