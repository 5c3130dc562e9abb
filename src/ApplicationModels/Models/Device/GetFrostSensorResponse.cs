/*
 * Reply with the integer frost_sensor value plus the inherited return fields.
 */
namespace ApplicationModels.Models.Device
{
    public class GetFrostSensorResponse : ReturnResponseBase
    {
        public int frost_sensor { get; set; }
    }
}
