/*
 * Developer console for sending raw commands to the user's cloud devices and dumping their status.
 * The constructor queues GetDevices on the main thread to fill Devices from the user's subscribed
 * devices, and choosing SelectedDevice logs the choice to CommandWindow. SendCommand echoes
 * PayloadValue, sends it, appends the errors or response status, then calls GetStateAsync, which
 * flattens the returned status with PrintObject into StateText. Both text areas only grow until
 * ClearCommand empties them. The send and refresh commands show a modal error when no device is
 * chosen.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.Command;
using ApplicationModels.Models.Device; 
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Reflection;
using System.Collections;
using System.ComponentModel;

#endregion

namespace ObreNex.ViewModels.Generic.Developer
{
    public class CommandViewModel : BaseViewModel
    {
        private readonly ApplicationInterfaces.Services.IDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        private readonly IBrandDesign _branding;
        private readonly IMowerStateRepository _mowerStateRepository;
        private readonly IMowerFotaService _fotaService;
        private string _commandWindow;
        private string _commandText;
        private string _payloadPlaceholder;
        private string _payloadValue;
        private string _sendText;
        private DeviceItem _selectedDevice;
        private List<DeviceItem> _devices;
        private bool _sendHex;
        private string _stateText;
        private bool _showState;
        private bool _showCommand;

        public DeviceItem SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                // Each assignment appends a "device selected" line naming the new device to
                // CommandWindow.
                SetProperty(ref _selectedDevice, value);
                CommandWindow = $"{CommandWindow}***{value.Name} device selected***\n";
            }
        }

        public List<DeviceItem> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public bool SendHex
        {
            get => _sendHex;
            set => SetProperty(ref _sendHex, value);
        }

        public string StateText
        {
            get => _stateText;
            set => SetProperty(ref _stateText, value);
        }

        public bool ShowCommand
        {
            get => _showCommand;
            set => SetProperty(ref _showCommand, value);
        }

        public bool ShowState
        {
            get => _showState;
            set
            {
                // ShowState and ShowCommand are kept opposite: setting ShowState writes the
                // inverse into ShowCommand.
                SetProperty(ref _showState, value);
                ShowCommand = !value;
            }
        }

        #region -- Public properties --
        public DelegateCommand ClearCommand { get; }
        public DelegateCommand SendCommand { get; }

        public DelegateCommand RefreshStateCommand { get; }

        public string CommandWindow
        {
            get => _commandWindow;
            set => SetProperty(ref _commandWindow, value);
        }

        public string CommandText
        {
            get => _commandText;
            set => SetProperty(ref _commandText, value);
        }

        public string PayloadPlaceholder
        {
            get => _payloadPlaceholder;
            set => SetProperty(ref _payloadPlaceholder, value);
        }

        public string PayloadValue
        {
            get => _payloadValue;
            set => SetProperty(ref _payloadValue, value);
        }

        public string SendText
        {
            get => _sendText;
            set => SetProperty(ref _sendText, value);
        }

        #endregion

        public CommandViewModel(
            INavigationService navigationService, 
            IDeviceService deviceService,
            IUserRepository userRepository,
            IBrandDesign branding,
            IMowerStateRepository mowerStateRepository,
            IMowerFotaService fotaService) : base(navigationService)
        {
            _deviceService = deviceService;
            _userRepository = userRepository;
            _branding = branding;
            _mowerStateRepository = mowerStateRepository;
            _fotaService = fotaService;
            SendCommand = new DelegateCommand(PassCommand);
            ClearCommand = new DelegateCommand(ClearWindow);
            RefreshStateCommand = new DelegateCommand(GetStateAsync);
            ShowState = false;
            ShowCommand = true;
            PayloadPlaceholder = "Payload";
            SendText = "Send";
            // Loading is posted to the main thread, so the constructor returns before the service
            // call runs.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(GetDevices);
        }


        private async void GetDevices()
        {
            // Sends an empty filter map for the current user, and on any non-success result leaves
            // Devices as it was. Each returned device becomes a DeviceItem carrying its id, name,
            // product id and serial number.
            var map = new Dictionary<string, object>();
            var userId = _userRepository.Uid;
            var token = _userRepository.AccessToken;
            var result = await _deviceService.GetUserSubscribeDevices(userId, map);
            if (result.Type != ResultType.Success) return;
            var devices = new List<DeviceItem>();
            foreach (var device in result.Data.list)
            {
                var item = new DeviceItem(_deviceService, null, _navigationService, _branding, _mowerStateRepository, _fotaService)
                {
                    DeviceId = device.id, Name = device.name, ProductId = device.productId, Sn = device.sn
                };
                devices.Add(item);
            }
            Devices = devices;
        }

        public async void PassCommand()
        {

            if (SelectedDevice != null)
            {
                // The loading dialog covers only the send. The state refresh starts after the
                // dialog is disposed and opens its own.
                using (UserDialogs.Instance.Loading("Sending"))
                {
                    // The payload is echoed to the log before the call, so it appears even when
                    // the call returns errors.
                    CommandWindow = $"{CommandWindow}{PayloadValue}\n";

                    CommandText = string.Empty;
                    var res = await _deviceService.SendCommandRawAsync(SelectedDevice.DeviceId, PayloadValue, 0);

                    // Errors take priority: when any are present, each is listed on its own line
                    // and the response status is skipped. Otherwise res.Data.Status is logged with
                    // a timestamp.
                    if (res.Errors.Any())
                    {
                        CommandWindow += $"{DateTime.Now} Error calling: \n";
                        foreach (var resError in res.Errors) CommandWindow = $"{CommandWindow}{resError}\n";
                    }
                    else
                    {
                        CommandWindow += $"{DateTime.Now} :> Response: {res.Data.Status} \n";
                    }
                }

                GetStateAsync();
            }
            else
            {
                await PopupDialogHelper.ShowModal(_navigationService,
                    "Developer tools",
                    "You must choose a device!",
                    DialogType.Error,
                    "OK");
            }
        }

        private async void GetStateAsync()
        {
            // Logs the request, then fetches the selected device's status and appends a
            // Begin/End-framed property dump to StateText. Earlier dumps are kept, because only
            // ClearWindow empties StateText.
            if (SelectedDevice != null)
            {
                using (UserDialogs.Instance.Loading("Getting state"))
                {
                    CommandWindow += $"{DateTime.Now} Getting state\n";
                    CommandText = string.Empty;
                    var deviceId = SelectedDevice.DeviceId;
                    var res = await _deviceService.GetDeviceStatus(deviceId);

                    if (res.Errors.Any())
                    {
                        CommandWindow += $"{DateTime.Now} Error getting state: \n";
                        foreach (var resError in res.Errors) CommandWindow = $"{CommandWindow}{resError}\n";
                    }
                    else
                    {
                        var listOut = new List<string>();
                        listOut.Add("Begin=================================");
                        PrintObject("", res.Data, ref listOut);
                        listOut.Add("End===================================");
                        foreach (var print in listOut)
                            StateText = StateText + print + "\n";
                    }
                }
            }
            else
            {
                await PopupDialogHelper.ShowModal(_navigationService,
                    "Developer tools",
                    "You must choose a device!",
                    DialogType.Error,
                    "OK");
            }
        }

        private void PrintObject(string ident, object obj, ref List<string> list)
        {
            // Flattens an object into lines through its TypeDescriptor properties. Strings print
            // as values even though they are enumerable. Other collections get a "List:" header
            // and dashed rules, with each element walked using the "->" prefix. DeviceDataPoint
            // values are walked with "  ->", and anything else yields "prefix name = value".
            // Example: a top-level property Mode holding 3 prints "Mode = 3". The prefix is fixed
            // per case and does not grow with depth.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(obj))
            {
                var propValue = descriptor.GetValue(obj);
                var propName = descriptor.Name;

                if (propValue is IEnumerable && !(propValue is System.String))
                {
                    list.Add(ident + "List:");
                    list.Add("----------------------------------");
                    IEnumerator iter = ((IEnumerable) propValue).GetEnumerator();
                    iter.Reset();
                    while (iter.MoveNext())
                    {
                        PrintObject("->", iter.Current, ref list);
                    }
                    list.Add("----------------------------------");
                }
                else if (propValue is DeviceDataPoint)
                {
                    PrintObject("  ->", propValue, ref list);
                }
                else
                {
                    list.Add($"{ident}{propName} = {propValue}");
                }
            }
        }

        public void ClearWindow()
        {
            // Empties both the command log and the state dump.
            CommandWindow = string.Empty;
            StateText = string.Empty;
        }
    }
}
