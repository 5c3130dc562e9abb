/*
 * Reads and writes one MowerStateDto per mower; Get takes a device id, while Set takes only the
 * DTO, which carries its own DeviceId.
 */
namespace ApplicationInterfaces.Repositories
{
    public interface IMowerStateRepository
    {
        MowerStateDto GetCurrentStateForMower(int deviceId);

        void SetCurrentStateForMower(MowerStateDto state);
    }
}
