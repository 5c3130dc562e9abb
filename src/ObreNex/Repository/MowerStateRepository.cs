using ApplicationInterfaces.Repositories;
using ObreNex.Constants;
using ObreNex.Repository.FormsPersistence;

namespace ObreNex.Repository
{
    /// <summary>
    /// Mower state repository: per mower, the last error and notifications the app has shown.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.IMowerStateRepository" />
    public class MowerStateRepository : IMowerStateRepository
    {
        /// <summary>
        /// The key is MowerState followed by the device id, giving one entry per mower. A missing
        /// entry hands an empty string to the deserializer.
        /// </summary>
        public MowerStateDto GetCurrentStateForMower(int deviceId)
        {
            return StorageHelper.DeserializeFromJson<MowerStateDto>(XamFormsStorage.GetPersistentValue(StorageConstants.MowerState + deviceId, ""));
        }

        public void SetCurrentStateForMower(MowerStateDto state)
        {
            // The key is built from state.DeviceId, so it matches the key that
            // GetCurrentStateForMower reads back.
            XamFormsStorage.SetPersistentValue(StorageConstants.MowerState + state.DeviceId, StorageHelper.SerializeToJson(state));
        }
    }
}
