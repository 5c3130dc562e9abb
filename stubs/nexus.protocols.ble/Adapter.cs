// Stand-in for ble.net's adapter API (nexus.protocols.ble): the adapter, its enabled/disabled state
// and the scan/connect calls, in the shape the code uses.
using System;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble.scan;

namespace nexus.protocols.ble
{
    public interface IBluetoothLowEnergyAdapter
    {
        IAdapterState CurrentState { get; }

        bool AdapterCanBeEnabled { get; }

        Task<bool> EnableAdapter();

        Task ScanForBroadcasts(ScanSettings settings, Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct);

        Task<BlePeripheralConnectionRequest> ConnectToDevice(IBlePeripheral device, TimeSpan timeout, Action<ConnectionProgress> progress);
    }

    public interface IAdapterState : IObservable<EnabledDisabledState>
    {
        EnabledDisabledState Value { get; }
    }

    public enum EnabledDisabledState
    {
        Enabling,
        Enabled,
        Disabling,
        Disabled
    }

    public static class AdapterStateExtensions
    {
        public static bool IsDisabledOrDisabling(this IAdapterState state)
        {
            return state.Value == EnabledDisabledState.Disabled || state.Value == EnabledDisabledState.Disabling;
        }
    }
}
