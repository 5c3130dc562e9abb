/*
 * Stores and reads a battery info string keyed by a device MAC address.
 */
namespace ApplicationInterfaces.Repositories
{
    public interface IBleBatteryRepository
    {
        void SetMyBatteryDeviceInfo(string MacAddress, string BatteryInfoString);

        string GetMyBatteryDeviceInfo(string MacAddress);
    }
}
