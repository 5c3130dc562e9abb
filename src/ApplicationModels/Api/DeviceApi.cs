/*
 * Declares the cloud device API as a Refit interface, where each method is one HTTP call with the
 * verb and route from its attribute. Arguments named by AliasAs, or by their own name, fill the
 * route's placeholders. Any argument that matches no placeholder and is not marked Body or Header
 * goes into the query string. Object bodies are serialized as JSON, Header arguments become
 * per-call headers such as Access-Token, and Task<string> results return the raw response text for
 * the caller to parse. Several methods share a route and differ only in the result type or in
 * whether a token is sent.
 */
using ApplicationModels.Models;
using ApplicationModels.Models.Command;
using ApplicationModels.Models.Device;
using ApplicationModels.Models.Device_BLE;
using Refit;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ApplicationModels.Api
{
    public interface DeviceApi
    {
        /// <summary>
        /// userId fills {user_id}, and the request goes as the JSON body; this call takes no
        /// Access-Token argument.
        /// </summary>
        [Post("/v2/user/{user_id}/register_device")]
        [Headers("Content-Type: application/json")]
        Task<RegisterDeviceResponse> postUserRegisterDevice([AliasAs("user_id")] int userId, [Body] RegisterDeviceRequest request);

        /// <summary>
        /// QueryMapConverter writes each map entry as its own key=value pair, with values in
        /// invariant culture. So an entry page=2 gives page=2, and a double 1.5 stays "1.5" under
        /// any locale.
        /// </summary>
        [Get("/v2/user/{user_id}/subscribe/devices")]
        [Headers("Content-Type: application/json")]
        Task<SubscribeDevicesResponse> getUserSubscribeDevices([AliasAs("user_id")] int userId, [Query, QueryConverter(typeof(QueryMapConverter))] IDictionary<string, object> map, [Header("Access-Token")] string token);

        /// <summary>
        /// Posts arbitrary property keys and values as one JSON object and hands back the raw
        /// response text.
        /// </summary>
        [Post("/v2/product/{product_id}/device/{device_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> postProductDeviceProperty([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Body] IDictionary<string, object> request, [Header("Access-Token")] string token);

        /// <summary>
        /// Same route as the two typed reads below, but this one takes no token and returns the
        /// body unparsed.
        /// </summary>
        [Get("/v2/product/{product_id}/device/{device_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> getProductDeviceProperty([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId);

        /// <summary>
        /// Same route and token as GetProductBleDeviceProperties; only the type the JSON response
        /// is read into differs.
        /// </summary>
        [Get("/v2/product/{product_id}/device/{device_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<Device> GetProductDeviceProperties([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Header("Access-Token")] string token);

        /// <summary>
        /// Overload that reads one property: PropertyKey fills {key} through AliasAs.
        /// </summary>
        [Get("/v2/product/{product_id}/device/{device_id}/property/{key}")]
        [Headers("Content-Type: application/json")]
        Task<Device> GetProductDeviceProperties([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [AliasAs("key")] string PropertyKey, [Header("Access-Token")] string token);

        [Get("/v2/product/{product_id}/device/{device_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<DeviceExtendResponse> GetProductBleDeviceProperties([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Header("Access-Token")] string token);

        /// <summary>
        /// Returns a plain Task, so the caller learns only success, or a Refit ApiException on a
        /// failing status.
        /// </summary>
        [Delete("/v2/product/{product_id}/device/{device_id}/property/{key}")]
        [Headers("Content-Type: application/json")]
        Task DeleteProductDeviceProperties([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [AliasAs("key")] string PropertyKey, [Header("Access-Token")] string token);

        [Post("/v2/user/{user_id}/unsubscribe")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserUnSubscribe([AliasAs("user_id")] int userId, [Body] UnSubscribeRequest request, [Header("Access-Token")] string token);

        /// <summary>
        /// device_id has no placeholder in this route, so Refit sends it as query parameter
        /// device_id, while user_id goes in the path.
        /// </summary>
        [Get("/v2/user/{user_id}/subscribe_users")]
        [Headers("Content-Type: application/json")]
        Task<DeviceSubscribeUsersResponse> getDeviceSubscribeUsers([AliasAs("user_id")] int userId, [AliasAs("device_id")] int deviceId);

        /// <summary>
        /// Sharing calls take no path arguments and no token parameter; everything they need
        /// travels in the JSON body.
        /// </summary>
        [Post("/v2/share/device")]
        [Headers("Content-Type: application/json")]
        Task<ShareDeviceResponse> postShareDevice([Body] ShareDeviceRequest request);

        [Post("/v2/share/device/cancel")]
        [Headers("Content-Type: application/json")]
        Task<string> postShareDeviceCancel([Body] ShareDeviceCancelRequest request);

        [Post("/v2/share/device/accept")]
        [Headers("Content-Type: application/json")]
        Task<string> postShareDeviceAccept([Body] ShareDeviceAcceptRequest request);

        [Post("/v2/share/device/deny")]
        [Headers("Content-Type: application/json")]
        Task<string> postShareDeviceDeny([Body] ShareDeviceDenyRequest request);

        [Get("/v2/share/device/list")]
        [Headers("Content-Type: application/json")]
        Task<List<ShareDeviceItem>> getShareDeviceList();

        /// <summary>
        /// inviteCode fills {invite_code}, and the result is the raw response text.
        /// </summary>
        [Delete("/v2/share/device/delete/{invite_code}")]
        [Headers("Content-Type: application/json")]
        Task<string> deleteShareDeviceMoreDelete([AliasAs("invite_code")] string inviteCode);

        [Get("/v2/product/{product_id}/v_device/{device_id}")]
        [Headers("Content-Type: application/json")]
        Task<ProductVDeviceResponse> getProductVDevice([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId);

        [Post("/v2/product/{product_id}/device/{device_id}/snapshot")]
        [Headers("Content-Type: application/json")]
        Task<DeviceSnapshotResponse> postProductDeviceSnapshot([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Body] DeviceSnapshotRequest request);

        /// <summary>
        /// Uses the same Request body type as postShareDeviceList, with results wrapped in
        /// Response&lt;T&gt;.
        /// </summary>
        [Post("/v2/product/{product_id}/device/{device_id}/alert_logs")]
        [Headers("Content-Type: application/json")]
        Task<Response<AlertLog>> postProductDeviceAlertLogs([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Body] Request request);

        [Post("/v2/user/{user_id}/qrcode_subscribe")]
        [Headers("Content-Type: application/json")]
        Task<QRCodeSubscribeResponse> SubscribeOnDeviceUsingQrCode([AliasAs("user_id")] int userId, [Body] QRCodeSubscribeRequest dataRequest, [Header("Access-Token")] string token);

        [Get("/v2/product/{product_id}/device/{device_id}/geography")]
        [Headers("Content-Type: application/json")]
        Task<DeviceGeographyResponse> GetProductDeviceGeography([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Header("Access-Token")] string token);

        /// <summary>
        /// PUT and GET on the same device route both read into DeviceResponse; the PUT carries a
        /// DeviceRequest body.
        /// </summary>
        [Put("/v2/product/{product_id}/device/{device_id}")]
        [Headers("Content-Type: application/json")]
        Task<DeviceResponse> PutProductDeviceInfo([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Body] DeviceRequest request, [Header("Access-Token")] string accessToken);

        [Get("/v2/product/{product_id}/device/{device_id}")]
        [Headers("Content-Type: application/json")]
        Task<DeviceResponse> GetProductDeviceInfo([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Header("Access-Token")] string accessToken);

        [Put("/v2/product/{product_id}/device/{device_id}/geography")]
        [Headers("Content-Type: application/json")]
        Task<string> PutProductDeviceGeography([AliasAs("product_id")] string productId, [AliasAs("device_id")] int deviceId, [Body] DeviceGeographyRequest request, [Header("Access-Token")] string accessToken);

        /// <summary>
        /// Takes no token parameter, and the result is returned as raw text.
        /// </summary>
        [Post("/v2/device/{device_id}/datapoint/command")]
        [Headers("Content-Type: application/json")]
        Task<string> postDeviceCommandDataPoint([AliasAs("device_id")] int deviceId, [Body] DeviceDataPointRequest request);

        [Post("/v2/user/{user_id}/subscribe_bluetooth")]
        [Headers("Content-Type: application/json")]
        Task<string> postUserSubscribeBluetooth([AliasAs("user_id")] int userId, [Body] SubscribeBluetoothRequest request, [Header("Access-Token")] string token);

        [Post("/v2/share/device/list")]
        [Headers("Content-Type: application/json")]
        Task<Response<ShareDeviceItem>> postShareDeviceList([Body] Request request);

        [Get("/v2/product/{product_id}/property")]
        [Headers("Content-Type: application/json")]
        Task<string> getProductProperty([AliasAs("product_id")] string productId);

        [Post("/v2/user/{user_id}/device/{device_id}/subscribed_info")]
        [Headers("Content-Type: application/json")]
        Task<DeviceInfo> postDeviceSubscribedInfo([AliasAs("user_id")] int userId, [AliasAs("device_id")] int deviceId, [Body] SubscribedInfo info);

        [Get("/v2/user/{user_id}/device/{device_id}/subscribed_info")]
        [Headers("Content-Type: application/json")]
        Task<DeviceInfo> getDeviceSubscribedInfo([AliasAs("user_id")] int userId, [AliasAs("device_id")] int deviceId);

        /// <summary>
        /// DELETE that still carries a JSON body: the pairing array is serialized as a JSON array
        /// of strings, for example ["a","b"].
        /// </summary>
        [Delete("/v2/user/{user_id}/device/{device_id}/subscribed_info")]
        [Headers("Content-Type: application/json")]
        Task<string> deleteDeviceSubscribedInfo([AliasAs("user_id")] int userId, [AliasAs("device_id")] int deviceId, [Body] string[] pairing);

        [Post("/v2/user/{user_id}/device/subscribed_infos")]
        [Headers("Content-Type: application/json")]
        Task<ListResponse<DeviceInfo>> postQueryDeviceSubscribedInfos([AliasAs("user_id")] int userId, [Body] QueryDeviceInfos infos);

        /// <summary>
        /// userid fills {user_id} through AliasAs, even though the parameter is spelled
        /// differently.
        /// </summary>
        [Post("/v2/user/{user_id}/sn_subscribe")]
        [Headers("Content-Type: application/json")]
        Task<SerialNumberSubscribeResponse> postSerialNumberSubscription([AliasAs("user_id")] int userid, [Body] SerialNumberSubscribeRequest sub, [Header("Access-Token")] string token);

        /// <summary>
        /// sn has no AliasAs; its name matches {sn}, so its value is placed into the path.
        /// </summary>
        [Get("/v2/device/sn/{sn}")]
        [Headers("Content-Type: application/json")]
        Task<SerialNumberResponse> GetSerialNumberValidation(string sn, [Header("Access-Token")] string token);

        [Post("/v2/device/pairing")]
        [Headers("Content-Type: application/json")]
        Task<PairingResponse> PairWithDevice([Body] PairingRequest pairing, [Header("Access-Token")] string token);

        [Get("/v2/product/{product_id}/device/{device_id}/status")]
        [Headers("Content-Type: application/json")]
        Task<DeviceStatusResponse> GetDeviceStatus([AliasAs("product_id")] string prodId, [AliasAs("device_id")] int devId, [Header("Access-Token")] string token);

        [Post("/v2/device/{device_id}/command")]
        [Headers("Content-Type: application/json")]
        Task<CommandResponse> SendCommand([AliasAs("device_id")] int devId, [Body] CommandRequest request, [Header("Access-Token")] string token);

        /// <summary>
        /// content is marked Query, so it goes in the query string. The Stream body is sent as its
        /// raw bytes rather than JSON, and this method declares no JSON content type.
        /// </summary>
        [Post("/v2/xfile/upload")]
        Task<string> XFileUploadWarrantyReceipt([Query] string content, [Body] Stream stream, [Header("Access-Token")] string token);

        /// <summary>
        /// AliasAs renames xfile_id to sign, and since the route has no such placeholder it is sent
        /// as query parameter sign.
        /// </summary>
        [Get("/v2/xfile/download")]
        Task<string> XFileDownloadWarrantyReceipt([AliasAs("sign")] string xfile_id, [Header("Access-Token")] string token);

        /// <summary>
        /// device_id fills the placeholder by its own name and is a string here, where the other
        /// device routes use int.
        /// </summary>
        [Post("/v2/upgrade/firmware/check/{device_id}")]
        [Headers("Content-Type: application/json")]
        Task<DeviceUpgradeCheckResponse> GetUpgradeCheck(string device_id, [Body] DeviceUpgradeCheckRequest request, [Header("Access-Token")] string token);

        /// <summary>
        /// A string body is sent as given, not serialized again, so the caller passes JSON text
        /// already built.
        /// </summary>
        [Post("/v2/product/{product_id}/datapoints/set")]
        [Headers("Content-Type: application/json")]
        Task<string> SetDatapointValues(string product_id, [Body] string request, [Header("Access-Token")] string token);

        [Get("/v2/fota/{sn}/result")]
        [Headers("Content-Type: application/json")]
        Task<FotaResultResponse> GetFotaResultAsync([AliasAs("sn")] string serialNumber, [Header("Access-Token")] string token);
    }
}
