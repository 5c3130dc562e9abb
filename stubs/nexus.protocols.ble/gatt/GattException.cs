// Stand-in for ble.net's GattException (nexus.protocols.ble.gatt): the error a GATT operation fails with.
using System;

namespace nexus.protocols.ble.gatt
{
    public class GattException : Exception
    {
    }
}
