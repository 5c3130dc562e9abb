/*
 * Keeps registration and consent data, flags for accepted user-information terms and EULA, and
 * flags for whether user info and consent reached the backend.
 */
namespace ApplicationInterfaces.Repositories
{
    using ApplicationModels.StorageDto;

    public interface IRegistrationRepository
    {
        RegistrationDto RegistrationInfo { get; set; }

        bool AcceptUserInformation { get; set; }

        ConsentDto ConsentInfo { get; set; }

        bool AcceptEula { get; set; }

        bool UserInfoStoredInBackend { get; set; }

        bool UserConsentStoredInBackend { get; set; }
    }
}
