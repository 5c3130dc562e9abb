/*
 * Steps of the DFU process in order, numbered 0 through 11 from ImportFirmware. They are followed
 * by outcome values: Successful is 12, Fail is 13, and Cancel, EntireDfuFinish and EntireDfuError
 * take 14 to 16.
 */
namespace BleAgent.DFU
{
    public enum DfuState
    {
        ImportFirmware = 0,  // 0
        CheckDfuServices,    // 1
        ReadDfuRevision,     // 2
        EnableControlPointNotifications, // 3
        StartBootloader,     // 4
        StartDfu,            //5
        InitializeUpdateParameters,      // 6
        TransmitSoftdevice,  // 7
        TransmitBootloader,  // 8
        TransmitApplication, // 9
        ValidateFirmware,    // 10
        ActivateImageAndReset,   // 11
        Successful,          // 12
        Fail,                // 13
        Cancel,
        EntireDfuFinish,
        EntireDfuError,
    }
}
