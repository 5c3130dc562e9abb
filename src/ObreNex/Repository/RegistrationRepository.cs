/*
 * Keeps the registration answers between app runs. The registration details go to SecureStorage as
 * JSON, while the consent JSON and the four flags go to the persistent properties. Every property
 * reads or writes storage on each access and nothing is cached, so two reads may deserialize two
 * separate objects.
 */
using ApplicationInterfaces.Repositories;
using ApplicationModels.StorageDto;
using ObreNex.Constants;
using ObreNex.Repository.FormsPersistence;
using Xamarin.Essentials;

namespace ObreNex.Repository
{
    /// <summary>
    /// Registration repository: what the user entered and accepted while registering, kept until it is stored in the backend.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.IRegistrationRepository" />
    public class RegistrationRepository : IRegistrationRepository
    {
        public RegistrationDto RegistrationInfo
        {
            // The getter waits synchronously for the SecureStorage read. A missing entry gives
            // null, which is replaced by an empty string before deserializing.
            get => StorageHelper.DeserializeFromJson<RegistrationDto>(SecureStorage.GetAsync(StorageConstants.RegistrationInfo).Result ?? "");
            // The setter starts the SecureStorage write and returns without waiting for it to
            // finish.
            set => SecureStorage.SetAsync(StorageConstants.RegistrationInfo, StorageHelper.SerializeToJson(value));
        }

        public bool AcceptUserInformation
        {
            // Each flag reads false until it has been set.
            get => XamFormsStorage.GetPersistentValue(StorageConstants.AcceptUserInformation, false);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.AcceptUserInformation, value);
        }

        public ConsentDto ConsentInfo
        {
            // Consent is stored as JSON text, and an unset entry reads as an empty string before
            // deserializing.
            get => StorageHelper.DeserializeFromJson<ConsentDto>(XamFormsStorage.GetPersistentValue(StorageConstants.ConsentInfo, ""));
            set => XamFormsStorage.SetPersistentValue(StorageConstants.ConsentInfo, StorageHelper.SerializeToJson(value));
        }

        public bool AcceptEula
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.AcceptEula, false);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.AcceptEula, value);
        }

        public bool UserInfoStoredInBackend
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.UserInfoStoredInBackend, false);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.UserInfoStoredInBackend, value);
        }

        public bool UserConsentStoredInBackend
        {
            get => XamFormsStorage.GetPersistentValue(StorageConstants.UserConsentStoredInBackend, false);
            set => XamFormsStorage.SetPersistentValue(StorageConstants.UserConsentStoredInBackend, value);
        }
    }
}
