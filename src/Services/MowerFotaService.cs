/*
 * Reads firmware-update progress for a device from the device API and reports failures as negative
 * numbers instead of exceptions. It builds its own HttpClient with a 60-second timeout and a Refit
 * DeviceApi proxy, and holds an IDeviceService for mapping datapoint values into header responses.
 */
using System;
using System.Net.Http;
using ApplicationInterfaces.Repositories;
using Services.RestClient;
using ApplicationInterfaces.Services;
using ApplicationModels.Api;
using ApplicationModels.Enums;
using ApplicationModels.Models.Device;
using Refit;

namespace Services
{
    public class MowerFotaService : RestClientBase, IMowerFotaService
    {
        private readonly DeviceApi _api;
        private readonly IDeviceService _deviceService;
        
        public MowerFotaService(IDeviceService deviceService, IUserRepository userRepository,IEnvironmentStorage storage):base(userRepository,storage)
        {
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(BaseAddressApiServer),
                Timeout = TimeSpan.FromSeconds(60),
            };
           
            _api = RestService.For<DeviceApi>(httpClient, ApiSettings);
            _deviceService = deviceService;
        }

       
        /// <summary>
        /// Returns the Progress of the MAIN_APPLICATION entry in the FOTA result, otherwise a
        /// sentinel. It returns -1 when the reply or that entry is absent or an unexpected
        /// exception occurs, and -2 when the API answers with an error. Callers must check for
        /// negatives before treating the value as progress.
        /// </summary>
        public async System.Threading.Tasks.Task<double> GetProgressAsync(string serialNumber)
        {
            try
            {
                var res = await _api.GetFotaResultAsync(serialNumber, GetAccessToken());
                if (res != null)
                {
                    if (res.ApplicationResponse.TryGetValue("MAIN_APPLICATION", out var response))
                    {
                        return response.Progress;
                    }
                }
                return -1; // General fail
            }
            catch (ApiException)
            {
                return -2; // Device offline
            }
            catch (Exception)
            {
                return -1; // General fail
            }
        }

        private long GetTotalSize(DeviceStatusResponse state)
        {
            // Datapoints are keyed by the parameter index as a string, so the mapped index for
            // GetSwHeaderInfo is converted with ToString before the lookup.
            if (state.Datapoints.TryGetValue(
                ParameterIndexMap.GetIndexForParameter(XlinkParameter.GetSwHeaderInfo).ToString(), 
                out var swDownloadResponse))
            {
                var firmwareDownload = _deviceService.MapResponseToStatus<SwDownloadGetHeaderResponse>(swDownloadResponse.Value);
                if (firmwareDownload != null)
                {
                }
            }

            return 0;
        }
    }
}
