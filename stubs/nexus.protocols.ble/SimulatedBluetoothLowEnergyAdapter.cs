// Stand-in for the phone's Bluetooth LE adapter (the device part behind ble.net): a simulated adapter that
// can be switched on and off and has no peripherals in range, so a scan reports nothing until it is
// cancelled and a connect attempt runs until its timeout.
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble.scan;

namespace nexus.protocols.ble
{
    public class SimulatedBluetoothLowEnergyAdapter : IBluetoothLowEnergyAdapter
    {
        private readonly AdapterState _state;

        public SimulatedBluetoothLowEnergyAdapter(bool enabled = true)
        {
            _state = new AdapterState(enabled ? EnabledDisabledState.Enabled : EnabledDisabledState.Disabled);
        }

        public IAdapterState CurrentState => _state;

        public bool AdapterCanBeEnabled => true;

        public Task<bool> EnableAdapter()
        {
            if (_state.Value == EnabledDisabledState.Disabled)
            {
                _state.Change(EnabledDisabledState.Enabling);
                _state.Change(EnabledDisabledState.Enabled);
            }
            return Task.FromResult(_state.Value == EnabledDisabledState.Enabled);
        }

        public void DisableAdapter()
        {
            if (_state.Value == EnabledDisabledState.Enabled)
            {
                _state.Change(EnabledDisabledState.Disabling);
                _state.Change(EnabledDisabledState.Disabled);
            }
        }

        public async Task ScanForBroadcasts(ScanSettings settings, Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct)
        {
            // no peripheral is in range, so nothing is reported while the scan lasts
            await StayEnabled(ct);
        }

        public async Task<BlePeripheralConnectionRequest> ConnectToDevice(IBlePeripheral device, TimeSpan timeout, Action<ConnectionProgress> progress)
        {
            if (_state.Value != EnabledDisabledState.Enabled)
            {
                progress?.Invoke(ConnectionProgress.ConnectFail);
                return new BlePeripheralConnectionRequest(null);
            }
            progress?.Invoke(ConnectionProgress.Connecting);
            using (var timer = new CancellationTokenSource(timeout))
            {
                // no peripheral is in range to answer: the attempt ends at its timeout or when the adapter goes off
                var stillEnabled = await StayEnabled(timer.Token);
                progress?.Invoke(stillEnabled ? ConnectionProgress.ConnectTimeout : ConnectionProgress.ConnectFail);
            }
            return new BlePeripheralConnectionRequest(null);
        }

        // Waits until the token is cancelled or the adapter leaves Enabled; true when it is still enabled.
        private async Task<bool> StayEnabled(CancellationToken ct)
        {
            var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (ct.Register(() => ended.TrySetResult(true)))
            using (_state.Subscribe(state =>
            {
                if (state != EnabledDisabledState.Enabled)
                {
                    ended.TrySetResult(false);
                }
            }))
            {
                if (_state.Value != EnabledDisabledState.Enabled)
                {
                    return false;
                }
                return await ended.Task;
            }
        }

        private class AdapterState : IAdapterState
        {
            private readonly Subject<EnabledDisabledState> _changes = new Subject<EnabledDisabledState>();

            public AdapterState(EnabledDisabledState value)
            {
                Value = value;
            }

            public EnabledDisabledState Value { get; private set; }

            public void Change(EnabledDisabledState value)
            {
                Value = value;
                _changes.OnNext(value);
            }

            public IDisposable Subscribe(IObserver<EnabledDisabledState> observer)
            {
                return _changes.Subscribe(observer);
            }
        }
    }
}
