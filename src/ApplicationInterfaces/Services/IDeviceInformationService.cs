/*
 * Reads a mower's version strings (main and cutting application, main and cutting boot) and its
 * GPS position as a latitude, longitude tuple, each by device id.
 */
namespace ApplicationInterfaces.Services
{
    using System.Threading.Tasks;

    public interface IDeviceInformationService
    {
        Task<string> GetRunningMainApplicationVersionAsync(int deviceId);

        Task<string> GetCuttingApplicationVersionAsync(int deviceId);

        Task<string> GetMainBootVersionAsync(int deviceId);

        Task<string> GetCuttingBootVersionAsync(int deviceId);

        Task<(double latitude, double longitude)> GetGpsPositionForMowerAsync(int deviceId);
    }
}
