/*
 * BLE device calls, each returning a task of Result: subscribe a device by activation code, MAC
 * and product id; unsubscribe; set a model number; read and write extended attributes and
 * geography; upload a warranty receipt photo from a stream and download one by file id; check for
 * an upgrade; and send a datapoint as a string.
 */
namespace ApplicationInterfaces.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    using ApplicationModels.DataResult;
    using ApplicationModels.Enums;
    using ApplicationModels.Models.Device;
    using ApplicationModels.Models.Device_BLE;

    public interface IBleDeviceService
    {
        Task<Result<string>> SubscribeBleDeviceAsync(int userId, string active_code, string mac, string product_id);

        Task<Result<string>> UnsubscribeDeviceAsync(int deviceId, int userId);

        Task<Result<ReturnCode>> SetDeviceModelNumber(int deviceId, string name, string sn);

        Task<Result<DeviceExtendResponse>> GetDeviceExtendAttribute(int deviceId);

        Task<Result<Dictionary<string, string>>> SetWarrantyReceiptPhoto(string content, string photoType, System.IO.Stream imgStream);

        Task<Result<Stream>> GetWarrantyReceiptPhoto(string xfile_id);

        /// <summary>
        /// deviceId is a string here, while every other call in this interface that takes a device
        /// id takes an int.
        /// </summary>
        Task<Result<DeviceUpgradeCheckResponse>> GetUpgradeCheckAsync(int currentVersion, int type, string identifyStr, string deviceId);

        Task<Result<ReturnCode>> SetDeviceExtendAttribute(int deviceId, IDictionary<string, object> map);

        Task<Result<string>> SetDeviceGeography(int deviceId, DeviceGeographyRequest request);

        Task<Result<DeviceGeographyResponse>> GetDeviceGeography(int deviceId);

        Task<Result<string>> SetDeviceDatapoint(string content);
    }
}
