// Stand-in for ble.net's connection API (nexus.protocols.ble): the connection request, the GATT server
// connection and the progress/state values, in the modified shape the code uses (the request is a class,
// ConnectionProgress has Busy/ConnectFail/ConnectTimeout).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace nexus.protocols.ble
{
    public class BlePeripheralConnectionRequest
    {
        public BlePeripheralConnectionRequest(IBleGattServerConnection gattServer)
        {
            GattServer = gattServer;
        }

        public IBleGattServerConnection GattServer { get; }

        public bool IsSuccessful()
        {
            return GattServer != null;
        }
    }

    public interface IBleGattServerConnection : IObservable<ConnectionState>
    {
        Task Disconnect();

        Task<IEnumerable<Guid>> ListAllServices();

        Task<byte[]> ReadCharacteristicValue(Guid service, Guid characteristic);

        Task<byte[]> WriteCharacteristicValue(Guid service, Guid characteristic, byte[] value);

        Task<byte[]> WriteDescriptorValue(Guid service, Guid characteristic, Guid descriptor, byte[] value);

        IDisposable NotifyCharacteristicValue(Guid service, Guid characteristic, Action<byte[]> onValueChanged, Action<Exception> onError);
    }

    public enum ConnectionState
    {
        Connecting,
        Connected,
        Disconnecting,
        Disconnected
    }

    public enum ConnectionProgress
    {
        Busy,
        Connecting,
        Connected,
        ConnectFail,
        ConnectTimeout,
        Disconnecting
    }
}
