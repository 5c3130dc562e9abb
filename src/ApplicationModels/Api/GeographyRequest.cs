/*
 * Request body carrying one string, documented as latitude and longitude.
 */
namespace ApplicationModels.Api
{
    public class GeographyRequest
    {
        /// <summary>
        /// 经纬度
        /// </summary>
        public string param { get; set; }
    }
}
