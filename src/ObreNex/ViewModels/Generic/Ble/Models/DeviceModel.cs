/*
 * Wraps a scanned BLE peripheral for display in a list, exposing its advertised name, its address
 * and its connection state. Only UpdateState raises PropertyChanged, and only for ConnStateStr.
 * Swapping the peripheral or the connection request does not notify bindings. Equality with an
 * IBlePeripheral is delegated to the wrapped Model.
 */
using Acr.UserDialogs;
using BleAgent;
using static BleAgent.BLEDeviceOperator;
using BleAgent.Scan;
using ObreNex.Helpers;
using ObreNex.ViewModels.Generic.Ble.DataPoint;
using nexus.protocols.ble;
using nexus.protocols.ble.scan;
using System;
using BleAgent.Models;
using Device = Xamarin.Forms.Device;
using ApplicationModels.Translation;
using System.ComponentModel;
using ApplicationModels.Models.Device_BLE;

namespace ObreNex.ViewModels.Generic.Ble.Models
{
    public class DeviceModel : IEquatable<IBlePeripheral>, INotifyPropertyChanged
    {
        public IBlePeripheral Model { get; set; }
        public BlePeripheralConnectionRequest Connection { get; private set; }
        public MyConnectionProgress ConnState { get; private set; }
        public DeviceModel(IBlePeripheral model)
        {
            Model = model;
        }

        public string DeviceName => Model.Advertisement.DeviceName;

        public string Address => ScanUtils.GetDeviceAddress(Model);

        public string ConnStateStr => ConnState.ToString();

        /// <summary>
        /// Example: name "Pack" with address "AA:BB:CC:DD:EE:FF" shows "Pack EE:FF". A null address
        /// gives the name followed by a space. An address shorter than five characters makes
        /// Substring throw.
        /// </summary>
        public string DeviceListShowName => DeviceName + " " + Address?.Substring(Address.Length - 5);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This only swaps the wrapped peripheral. No change notification is raised, so bound texts
        /// keep their old values until something else refreshes them.
        /// </summary>
        public void UpdatePeripheral(IBlePeripheral model)
        {
            Model = model;
        }
        public void UpdateState(MyConnectionProgress state)
        {
            ConnState = state;
            // The notification names the derived string property ConnStateStr, because that is
            // what the list binds to, not ConnState itself.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConnStateStr"));
        }
        public void UpdatePeripheral(BlePeripheralConnectionRequest connection)
        {
            // With two arguments this resolves to the static object.Equals, which also handles
            // null on either side.
            if (!Equals(Connection, connection))
            {
                Connection = connection;
            }
        }

        #region IEquatable<T> Implementation

        public bool Equals(IBlePeripheral other)
        {
            // Throws if Model is null.
            return Model.Equals(other);
        }
        #endregion
    }
}
