// Stand-in for ble.net's GATT server connection to a simulated battery: lists the UART and DFU services, hands reads
// and writes to the battery and delivers its notifications in order, off the writer's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using nexus.protocols.ble.gatt;

namespace nexus.protocols.ble
{
    internal class SimulatedConnection : IBleGattServerConnection
    {
        private readonly SimulatedBattery _battery;
        private readonly Subject<ConnectionState> _state = new Subject<ConnectionState>();
        private readonly List<KeyValuePair<Guid, Action<byte[]>>> _listeners = new List<KeyValuePair<Guid, Action<byte[]>>>();
        private Task _delivery = Task.CompletedTask;
        private bool _open = true;

        public SimulatedConnection(SimulatedBattery battery)
        {
            _battery = battery;
        }

        public Task Disconnect()
        {
            _battery.Drop(this);
            return Task.CompletedTask;
        }

        public Task<IEnumerable<Guid>> ListAllServices()
        {
            return Task.FromResult<IEnumerable<Guid>>(new[] { SimulatedBattery.UartService, SimulatedBattery.DfuService });
        }

        public Task<byte[]> ReadCharacteristicValue(Guid service, Guid characteristic)
        {
            return Task.FromResult(_open ? _battery.Read(characteristic) : throw new GattException());
        }

        public Task<byte[]> WriteCharacteristicValue(Guid service, Guid characteristic, byte[] value)
        {
            if (!_open)
            {
                throw new GattException();
            }
            _battery.Write(characteristic, value);
            return Task.FromResult(value);
        }

        public Task<byte[]> WriteDescriptorValue(Guid service, Guid characteristic, Guid descriptor, byte[] value)
        {
            // The descriptor write does nothing and only hands back the value. Notifications start
            // as soon as NotifyCharacteristicValue registers a listener, without the
            // client-configuration descriptor write that a real peripheral needs before it sends
            // them.
            return Task.FromResult(value);
        }

        /// <summary>
        /// The stub never calls onError, whereas ble.net reports notification failures through it.
        /// </summary>
        public IDisposable NotifyCharacteristicValue(Guid service, Guid characteristic, Action<byte[]> onValueChanged, Action<Exception> onError)
        {
            var listener = new KeyValuePair<Guid, Action<byte[]>>(characteristic, onValueChanged);
            lock (_listeners)
            {
                _listeners.Add(listener);
            }
            return Disposable.Create(() =>
            {
                lock (_listeners)
                {
                    _listeners.Remove(listener);
                }
            });
        }

        public IDisposable Subscribe(IObserver<ConnectionState> observer)
        {
            return _state.Subscribe(observer);
        }

        internal void Notify(Guid characteristic, byte[] value)
        {
            lock (_listeners)
            {
                foreach (var listener in _listeners.Where(l => l.Key == characteristic))
                {
                    _delivery = _delivery.ContinueWith(_ => listener.Value(value), TaskScheduler.Default);
                }
            }
        }

        internal void Close()
        {
            lock (_listeners)
            {
                if (!_open)
                {
                    return;
                }
                _open = false;
                _listeners.Clear();
            }
            _state.OnNext(ConnectionState.Disconnected);
        }
    }
}
