/*
 * Reads a device's firmware versions and GPS position through IDeviceService. A version read first
 * sends a raw request packet for the wanted parameter. It then fetches the device status and looks
 * up that parameter's data point, keyed by its ParameterIndexMap index in string form. Any failed
 * step yields "N/A" for a version or (0, 0) for the position, so callers always get a value rather
 * than an error.
 */
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Interface;
using ApplicationModels.Models.Command;
using ApplicationModels.Models.Device;
using Services.Helper;
using System;
using System.Threading.Tasks;

namespace Services
{
    public class DeviceInformationService : IDeviceInformationService
    {
        private readonly IDeviceService _deviceService;

        public DeviceInformationService(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        /// <summary>
        /// A new builder is created for each packet.
        /// </summary>
        private string BuildPacket(XlinkParameter parameter) => new PacketBuilder(false).BuildPackage(parameter);

        public async Task<string> GetRunningMainApplicationVersionAsync(int deviceId) => 
            await ReadVersionAsync(deviceId, XlinkParameter.RequestMainApplicationVersion);

        private async Task<string> ReadVersionAsync(int deviceId, XlinkParameter parameter)
        {
            // The status is read only after this command reports Success. Otherwise no status call
            // is made and "N/A" is returned.
            Result<CommandResponse> res = await _deviceService.SendCommandRawAsync(deviceId, BuildPacket(parameter));

            if (res.Type == ResultType.Success)
            {
                var state = await _deviceService.GetDeviceStatus(deviceId);

                if(state.Type == ResultType.Success)
                {
                    return ParseSwVersionResponse(state.Data, parameter);
                }
            }

            return "N/A";
        }

        private string ParseSwVersionResponse(DeviceStatusResponse stateData, XlinkParameter parameter)
        {
            // Datapoints is keyed by strings, so the int index is converted before the lookup.
            var index = ParameterIndexMap.GetIndexForParameter(parameter).ToString();
            if (stateData.Datapoints.ContainsKey(index))
            {
                var jsonData= stateData.Datapoints[index].Value;
                DeviceVersionResponse parsedData = _deviceService.MapResponseToStatus<DeviceVersionResponse>(jsonData);
                // The parts are formatted as v, then major, minor and build. For example, Major 1,
                // Minor 4 and Build 12 gives "v1.4.12".
                return $"v{parsedData.Major}.{parsedData.Minor}.{parsedData.Build}";
            }
            return ("N/A");
        }

        public async Task<string> GetCuttingApplicationVersionAsync(int deviceId) =>
            await ReadVersionAsync(deviceId, XlinkParameter.CuttingApplicationVersion);

        public async Task<string> GetMainBootVersionAsync(int deviceId) => 
            await ReadVersionAsync(deviceId, XlinkParameter.MainBootVersion);

        public async Task<string> GetCuttingBootVersionAsync(int deviceId) => 
            await ReadVersionAsync(deviceId, XlinkParameter.CuttingBootVersion);

        public async Task<(double latitude, double longitude)> GetGpsPositionForMowerAsync(int deviceId)
        {
            // Unlike the version reads, no command is sent first, and the position comes from the
            // current status alone.
            var response = await _deviceService.GetDeviceStatus(deviceId);

            if (response.Type == ResultType.Success)
            {
                var index = ParameterIndexMap.GetIndexForParameter(XlinkParameter.GpsPosition).ToString();

                // TryGetValue does the presence check and the read in one lookup, where
                // ParseSwVersionResponse uses ContainsKey followed by the indexer.
                if (response.Data.Datapoints.TryGetValue(index, out DeviceDataPoint stateData))
                {
                    var jsonData = stateData.Value;
                    var parsedData = _deviceService.MapRequestToStatus<DeviceBackendPositionDataPoint>(jsonData);
                    return (parsedData.Latitude, parsedData.Longitude);
                }
            }

            // Returned when the status call fails or the status holds no GPS data point.
            return (0, 0);
        }
    }
}
