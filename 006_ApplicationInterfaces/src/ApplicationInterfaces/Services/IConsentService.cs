namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    using ApplicationModels.StorageDto;

    public interface IConsentService
    {
        Task<bool> SetConsentInformationAsync(ConsentDto consent, int userId);

        Task<ConsentDto> GetConsentInformationAsync(int userId);
    }
}
