using ApplicationModels.StorageDto;
using System.Threading.Tasks;

namespace ApplicationInterfaces.Services
{
    /// <summary>
    /// Consent is written and read per user, identified by the user id passed with each call.
    /// </summary>
    public interface IConsentService
    {
        /// <summary>
        /// Sends the consent information of user to the server.
        /// </summary>
        Task<bool> SetConsentInformationAsync(ConsentDto consent, int userId);

        /// <summary>
        /// Gets the consent status of user from the server.
        /// </summary>
        Task<ConsentDto> GetConsentInformationAsync(int userId);
    }
}
