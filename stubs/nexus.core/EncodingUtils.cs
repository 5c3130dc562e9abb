// Stand-in for nexus.core.text's EncodingUtils (ble.net helper library): hex text to bytes.
using System;

namespace nexus.core.text
{
    public static class EncodingUtils
    {
        public static byte[] DecodeAsBase16(string value)
        {
            return Convert.FromHexString(value);
        }
    }
}
