// Stand-in for nexus.core's StringUtils (ble.net helper library): the one member the code calls.
namespace nexus.core
{
    public static class StringUtils
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
