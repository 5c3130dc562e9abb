/*
 * Refit calls for tool images and device identify codes. Refit builds the HTTP client from these
 * attributes, so each method's verb, route and parameters are the whole contract.
 */
using ApplicationModels.Models.Device_BLE;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface BleToolsApi
    {
        /// <summary>
        /// modelNumber, language and brand match no placeholder in the route, so Refit appends them
        /// as query string parameters.
        /// </summary>
        [Get("/v1/api/Tools/GetToolsList")]
        [Headers("Content-Type: application/json")]
        Task<List<ToolsInfoResponse>> GetToolsImageList(string modelNumber, string language, string brand);

        [Get("/v1/api/IdentifyCodes")]
        [Headers("Content-Type: application/json")]
        Task<DeviceIdentifyCodesResponse> GetDeviceIdentifyCodes();

        /// <summary>
        /// identificationCode fills {identificationCode} because its name matches the placeholder.
        /// </summary>
        [Get("/v1/api/IdentifyCodes/{identificationCode}")]
        [Headers("Content-Type: application/json")]
        Task<IdentifyCode> GetOneDeviceIdentifyCode(string identificationCode);
    }
}
