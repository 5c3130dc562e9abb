// Stand-in for the phone's Bluetooth LE adapter (the device part behind ble.net): a simulated adapter that is
// switched on and has the batteries of the batteries file in range (see SimulatedBattery); a scan reports every
// battery that is not connected until it is cancelled, a connect attempt to anything else runs until its timeout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble.scan;

namespace nexus.protocols.ble
{
    public class SimulatedBluetoothLowEnergyAdapter : IBluetoothLowEnergyAdapter
    {
        private readonly List<SimulatedBattery> _batteries = SimulatedBattery.Load();

        public IReadOnlyList<SimulatedBattery> Batteries => _batteries;

        public IAdapterState CurrentState { get; } = new AdapterState();

        public bool AdapterCanBeEnabled => true;

        public Task<bool> EnableAdapter() => Task.FromResult(true);

        public async Task ScanForBroadcasts(ScanSettings settings, Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                foreach (var battery in _batteries.Where(b => !b.IsConnected))
                {
                    advertisementDiscovered(battery);
                }
                await Task.WhenAny(Task.Delay(300, ct));
            }
        }

        public async Task<BlePeripheralConnectionRequest> ConnectToDevice(IBlePeripheral device, TimeSpan timeout, Action<ConnectionProgress> progress)
        {
            progress?.Invoke(ConnectionProgress.Connecting);
            if (device is SimulatedBattery battery && _batteries.Contains(battery))
            {
                await Task.Delay(100);
                var link = battery.Connect();
                progress?.Invoke(link == null ? ConnectionProgress.Busy : ConnectionProgress.Connected);
                return new BlePeripheralConnectionRequest(link);
            }
            using (var timer = new CancellationTokenSource(timeout))
            {
                // no such peripheral is in range to answer: the attempt ends at its timeout
                await Until(timer.Token);
            }
            progress?.Invoke(ConnectionProgress.ConnectTimeout);
            return new BlePeripheralConnectionRequest(null);
        }

        private static Task Until(CancellationToken ct)
        {
            var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            ct.Register(() => ended.TrySetResult(true));
            return ended.Task;
        }

        private class AdapterState : IAdapterState
        {
            public EnabledDisabledState Value => EnabledDisabledState.Enabled;

            public IDisposable Subscribe(IObserver<EnabledDisabledState> observer) => Observable.Never<EnabledDisabledState>().Subscribe(observer);
        }
    }
}
