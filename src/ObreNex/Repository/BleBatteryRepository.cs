using ApplicationInterfaces.Repositories;
using ObreNex.Constants;
using ObreNex.Repository.FormsPersistence;

namespace ObreNex.Repository
{
    /// <summary>
    /// Bluetooth battery repository: the information last read from each battery, by its MAC address.
    /// </summary>
    /// <seealso cref="ApplicationInterfaces.Repositories.IBleBatteryRepository" />
    public class BleBatteryRepository : IBleBatteryRepository
    {
        public void SetMyBatteryDeviceInfo(string macAddress, string batteryInfoString)
        {
            // Key is "BatteryInfo" followed by the MAC address, one entry per battery.
            XamFormsStorage.SetPersistentValue(StorageConstants.BatteryInfo + macAddress, batteryInfoString);
        }

        public string GetMyBatteryDeviceInfo(string macAddress)
        {
            // An address never stored returns an empty string, not null.
            return XamFormsStorage.GetPersistentValue(StorageConstants.BatteryInfo + macAddress, "");
        }
    }
}
