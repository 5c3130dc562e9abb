using Refit;
using System.Threading.Tasks;

namespace ApplicationModels.Api.BLE
{
    /// <summary>
    /// Refit client for a geocode lookup. The JSON comes back as an unparsed string, and the key is
    /// sent in the query string.
    /// </summary>
    public interface IBatteryGeographyApi
    {
        /// <summary>
        /// Get Battery Geography
        /// </summary>
        /// <returns>The battery geography info.</returns>
        /// <param name="latitude">纬度</param>
        /// <param name="longitude">经度</param>
        /// <param name="geocode_key">Geocode key.</param>
        [Get("/maps/api/geocode/json?latlng={latitude},{longitude}&key={geocode_key}")]
        Task<string> GetBatteryGeographyInfo(double latitude, double longitude, string geocode_key);
    }
}
