// Stand-in for ble.net's scan types (nexus.protocols.ble.scan): a discovered peripheral, its advertisement
// and the scan settings (ScanMode.LowLatency as in the modified ble.net the code uses).
namespace nexus.protocols.ble.scan
{
    public interface IBlePeripheral
    {
        byte[] Address { get; }

        IBleAdvertisement Advertisement { get; }
    }

    public interface IBleAdvertisement
    {
        string DeviceName { get; }
    }

    public struct ScanSettings
    {
        public ScanMode Mode { get; set; }
    }

    public enum ScanMode
    {
        LowLatency
    }
}
