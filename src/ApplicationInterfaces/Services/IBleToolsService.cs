/*
 * Looks up tool image lists by battery model number, language and brand, and fetches battery
 * identify codes, either the whole list or one by code.
 */
namespace ApplicationInterfaces.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Models.Device_BLE;

    public interface IBleToolsService
    {
        Task<Result<List<ToolsInfoResponse>>> GetToolsImageList(string batteryModelNumber, string language, string brand);

        Task<Result<DeviceIdentifyCodesResponse>> GetBatteryIdentifyCodeList();

        Task<Result<IdentifyCode>> GetOneBatteryIdentifyCode(string identifyCode);
    }
}
