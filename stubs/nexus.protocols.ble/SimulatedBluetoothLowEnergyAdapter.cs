// Stand-in for the phone's Bluetooth LE adapter (the device part behind ble.net): a simulated adapter that is
// switched on and has no peripherals in range, so a scan reports nothing until it is cancelled and a connect
// attempt runs until its timeout.
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble.scan;

namespace nexus.protocols.ble
{
    public class SimulatedBluetoothLowEnergyAdapter : IBluetoothLowEnergyAdapter
    {
        public IAdapterState CurrentState { get; } = new AdapterState();

        public bool AdapterCanBeEnabled => true;

        public Task<bool> EnableAdapter() => Task.FromResult(true);

        public async Task ScanForBroadcasts(ScanSettings settings, Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct)
        {
            // no peripheral is in range, so nothing is reported while the scan lasts
            await Until(ct);
        }

        public async Task<BlePeripheralConnectionRequest> ConnectToDevice(IBlePeripheral device, TimeSpan timeout, Action<ConnectionProgress> progress)
        {
            progress?.Invoke(ConnectionProgress.Connecting);
            using (var timer = new CancellationTokenSource(timeout))
            {
                // no peripheral is in range to answer: the attempt ends at its timeout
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
