/*
 * Backs one list cell for a Bluetooth battery device. The constructor copies sn, id and mac from
 * the given Device and picks a product image from the device name. It also starts a background
 * fetch of server-side extended attributes, which fills in the display name and lock flag. After
 * that, the owner calls Refresh. Refresh reads this MAC's entry in the shared DeviceManager and
 * the BLEWrapper connection state, then pushes status, battery, connection and lock values into
 * bindable properties. Setting DeviceConnState or BleLockState overwrites other properties in
 * turn, so the order of steps in Refresh decides the final values.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Models.Device;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Translation;
using BleAgent;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = ApplicationModels.Models.Device.Device;

namespace ObreNex.ViewDTO.BleDeviceItem
{
    

    public class BleDeviceItem : CellDeviceItem
    {
        /// <summary>
        /// Shown in BatteryPercent when there is no reading: while not connected, when
        /// DeviceManager has no entry for this MAC, or when the charge is 0.
        /// </summary>
        private const string NoInformationGetNaBlank = " ";

        /// <summary>
        /// Battery_soc below 30 shows the empty image, 30 to 79 the half image, and 80 or more the
        /// full image; for example, 55 gives the half image.
        /// </summary>
        private const int BatteryLevel1 = 30;

        private const int BatteryLevel2 = 80;


        /// <summary>
        /// Negative value that the DeviceConnState setter writes into BatteryStatus for every state
        /// other than connected.
        /// </summary>
        public const int BatteryStatusDisconnect = -1;

        /// <summary>
        /// Negative value that the BleLockState setter writes into BatteryStatus when the lock is
        /// set while the link is not connected.
        /// </summary>
        public const int BatteryStatusLocked = -2;

        /// <summary>
        /// Key under which SettingsClick passes MacAddress to BleSettingsPage.
        /// </summary>
        public const string SettingMacAddressKey = "macAddress";

        /// <summary>
        /// Key under which SettingsClick passes this item itself to BleSettingsPage.
        /// </summary>
        public const string SettingDeviceItemKey = "bleDeviceItem";


        private DelegateCommand _settingsCommand;

        private DelegateCommand _identifyCommand;

        private string _button1str;

        private ImageSource _batteryImage;

        private ImageSource _bleBatteryEg;

        private ImageSource _bleIcon;

        private string _bleDeviceName;

        private bool _bleLockState = false;

        private double _batteryValue;

        private string _batteryPercent;

        /// <summary>
        /// Holds either the device's Battery_status or one of the two negative values above.
        /// </summary>
        private int _batteryStatus;

        private readonly IBrandDesign _branding;

        private readonly IBleBatteryRepository _bleBatteryRepository;

        private readonly IBleDeviceService _deviceService;

        /// <summary>
        /// The initializer bypasses the DeviceConnState setter, so its side effects do not run; the
        /// constructor therefore sets the disconnected icon and BatteryStatus itself.
        /// </summary>
        private  ConnStatus _deviceConnState = ConnStatus.StatusDisconnected;

        public DelegateCommand SettingsCommand
        {
            get => _settingsCommand;
            set => SetProperty(ref _settingsCommand, value);
        }

        public DelegateCommand IdentifyCommand
        {
            get => _identifyCommand;
            set => SetProperty(ref _identifyCommand, value);
        }

        public string Button1Str
        {
            get => _button1str;
            set => SetProperty(ref _button1str, value);
        }


        public ImageSource BatteryImage
        {
            get => _batteryImage;
            set => SetProperty(ref _batteryImage, value);
        }

        public ImageSource BleBatteryEg
        {
            get => _bleBatteryEg;
            set => SetProperty(ref _bleBatteryEg, value);
        }

        public ImageSource BleIcon
        {
            get => _bleIcon;
            set => SetProperty(ref _bleIcon, value);
        }

        public string BleDeviceName
        {
            get => _bleDeviceName;
            set => SetProperty(ref _bleDeviceName, value);
        }

        public bool BleLockState
        {
            get => _bleLockState;
            // The lock only takes over BatteryStatus while not connected, and it reads the current
            // DeviceConnState, so it must be set after the connection state is updated. Setting
            // false leaves BatteryStatus as it was.
            set
            {
                SetProperty(ref _bleLockState, value);

                if (value && DeviceConnState != ConnStatus.StatusConnected)
                {
                    BatteryStatus = BatteryStatusLocked;
                }
            }
        }


        public double BatteryValue
        {
            get => _batteryValue;
            set => SetProperty(ref _batteryValue, value);
        }


        public string BatteryPercent
        {
            get => _batteryPercent;
            set => SetProperty(ref _batteryPercent, value);
        }

        public int BatteryStatus
        {
            get => _batteryStatus;
            set => SetProperty(ref _batteryStatus, value);
        }

        public ConnStatus DeviceConnState
        {
            get => _deviceConnState;
            // SetProperty's result is ignored, so the side effects run on every set, even when the
            // state is unchanged. Connected only swaps the Bluetooth icon and leaves the battery
            // image and percent from UpdateBatteryValue. Connecting and disconnected both blank
            // the percent, show the not-connected battery image and set BatteryStatus to
            // BatteryStatusDisconnect.
            set
            {
                SetProperty(ref _deviceConnState, value);
                if (value == ConnStatus.StatusConnected)
                {
                    BleIcon = ImageSource.FromFile("bluetooth_icon.png");
                }
                else
                {
                    BleBatteryEg = ImageSource.FromFile("battery_not_connected.png");
                    BatteryStatus = BatteryStatusDisconnect;
                    BatteryPercent = NoInformationGetNaBlank;
                    BleIcon = ImageSource.FromFile("bluetooth_icon_disconnect.png");
                }
               
            }
        }

        /// <summary>
        /// SetParameters runs before the background task starts, because that task reads
        /// MacAddress. device.name serves as the model number for the product image lookup.
        /// </summary>
        public BleDeviceItem(INavigationService navigationService, IBleDeviceService deviceService, Device device, string productId, ProductType type, IBrandDesign branding,
            IBleBatteryRepository bleBatteryRepository) : base(navigationService)
        {
            _deviceService = deviceService;

            ProductId = productId;

            DeviceProductType = type;

            SetParameters(device);

            SettingsCommand = new DelegateCommand(SettingsClick);

            IdentifyCommand = new DelegateCommand(IdentifyClick);

            _branding = branding;

            _bleBatteryRepository = bleBatteryRepository;

            BleIcon = ImageSource.FromFile("bluetooth_icon_disconnect.png");

            BatteryStatus = BatteryStatusDisconnect;

            BatteryImage = SetBatteryImage(device.name, branding);

            // Started last, once _deviceService and MacAddress are set; the constructor returns
            // without waiting for it.
            TaskGetDeviceExtendInfo(device);
        }

        /// <summary>
        /// Runs on a thread-pool thread and blocks on the service result. Bindable properties are
        /// set only through BeginInvokeOnMainThread.
        /// </summary>
        private void TaskGetDeviceExtendInfo(Device aDevice)
        {
            Task.Run(() =>
            {
                // Fallback name is the default text plus the last four characters of the MAC; a
                // MAC ending in 44AB gives the default text followed by 44AB.
                var defaultName = AppLanguage.BleDefaultName + aDevice.mac.Substring(aDevice.mac.Length - 4);

                var response = _deviceService.GetDeviceExtendAttribute(aDevice.id);
                
                // A failed request shows only the fallback name and leaves the lock state
                // untouched.
                if (response.Result.Type != ApplicationModels.DataResult.ResultType.Success)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => BleDeviceName = defaultName);
                    return;
                }
                
                var attribute = response.Result.Data;

               

                // Name and lock values are written onto the shared DeviceManager entry, so later
                // Refresh calls see them. If there is no entry for this MAC, nothing is shown, not
                // even the fallback name.
                var device = DeviceManager.GetInstance().GetDevice(MacAddress);

                if (device == null) return;

                // A null attribute or a null DeviceName both fall back to the default text plus
                // the last four characters of the entry's MacAddress.
                device.DeviceName = attribute?.DeviceName
                                    ?? AppLanguage.BleDefaultName + device?.MacAddress.Substring(device.MacAddress.Length - 4);

                // While connected, the lock fields already on the entry are kept. Otherwise the
                // server's lock account replaces them, and any non-empty account counts as locked.
                if (DeviceConnState != ConnStatus.StatusConnected)
                {
                    device.LockAccount = attribute?.LockAccount;
                    device.Is_battery_lock = !string.IsNullOrEmpty(attribute?.LockAccount);
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    BleDeviceName = device.DeviceName;

                    BleLockState = device.Is_battery_lock;
                });

            });
        }


        /// <summary>
        /// 處理 sn id mac 相關屬性
        /// </summary>
        /// <param name="device"></param>
        private void SetParameters(Device device)
        {
            Sn = device.sn;

            DeviceId = device.id;

            MacAddress = device.mac;
        }

        /// <summary>
        /// 從本地SDK獲取Ble設備連接狀態
        /// </summary>
        private void SetDeviceConnStatus()
        {
            var connStatus = BLEWrapper.GetInstance().GetDeviceConnStatus(MacAddress);

            switch (connStatus)
            {
                case BLEDeviceOperator.MyConnectionProgress.StatusDisconnected:
                case BLEDeviceOperator.MyConnectionProgress.StatusDisconnectCompleted:
                case BLEDeviceOperator.MyConnectionProgress.StatusDisconnecting:
                    DeviceConnState = ConnStatus.StatusDisconnected;
                    break;
                case BLEDeviceOperator.MyConnectionProgress.StatusConnecting:
                    DeviceConnState = ConnStatus.StatusConnecting;
                    break;
                case BLEDeviceOperator.MyConnectionProgress.StatusConnected:
                case BLEDeviceOperator.MyConnectionProgress.StatusServicesDiscovered:
                    // The previous state is checked before it is overwritten, so location is sent
                    // only on the transition into connected, not on every Refresh while connected.
                    if (DeviceConnState != ConnStatus.StatusConnected)
                    {
                        GetLocationInformation();
                    }
                    DeviceConnState = ConnStatus.StatusConnected;
                    break;

            }
        }

        /// <summary>
        /// Runs in the background and blocks on each result. Without location permission or a last
        /// known location, nothing is sent to the server.
        /// </summary>
        private void GetLocationInformation()
        {
            Task.Run(() =>
            {
                var checkGps = Helpers.PermissionsHelper.CheckLocationPermission();

                if (!checkGps.Result) return;

                var locationTask = Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();

                var location = locationTask.Result;

                if (location == null)
                {
                    return;
                }

                // The transformed pair is used with latitude at index 0 and longitude at index 1.
                var fixPos = Helpers.MapFixHelper.transform(location.Latitude, location.Longitude);

                var aLocationData = new DeviceGeographyRequest
                {
                    lon = fixPos[1],
                    lat = fixPos[0],
                    country = "Unknown"
                };

                var setGeoTask = _deviceService.SetDeviceGeography(DeviceId, aLocationData);

              

                // Only logs whether the geography call succeeded; the data point below is sent
                // either way.
                BleAgent.Log.MyLog.ShowLine($"SetDeviceGeography result ok?:{setGeoTask.Result.Type == ApplicationModels.DataResult.ResultType.Success}");

                var dataPoints = new System.Collections.Generic.List<System.Collections.Generic.IDictionary<string, object>>();

                // Builds "latitude/longitude/milliseconds", the value of data point 0x0F.
                var location0x0F = fixPos[0] + "/" + fixPos[1] + "/" + GetNowTimestamp();

                dataPoints.Add(ViewModels.Generic.Ble.DataPoint.DataPointUtils.GetOneDataPoint(0x0F, location0x0F));

                var device = DeviceManager.GetInstance().GetDevice(MacAddress);

                _deviceService.SetDeviceDatapoint(ViewModels.Generic.Ble.DataPoint.DataPointUtils.GetJsonFromList(dataPoints, device.MacAddress));

            });

        }


        /// <summary>
        /// Without a DeviceManager entry, shows the empty image and a blank percent and keeps the
        /// previous BatteryValue.
        /// </summary>
        private void UpdateBatteryValue()
        {
            var device = DeviceManager.GetInstance().GetDevice(MacAddress);

            if (device == null)
            {
                BleBatteryEg = ImageSource.FromFile("battery_empty.png");

                BatteryPercent = NoInformationGetNaBlank;
                return;
            }

            var battery = device.Battery_soc;

            // Scales the percentage to a 0 to 1 fraction, so 55 becomes 0.55.
            BatteryValue = battery / 100d;

            if (battery < BatteryLevel1)
            {
                BleBatteryEg = ImageSource.FromFile("battery_empty.png");
            }
            else if (battery < BatteryLevel2)
            {
                BleBatteryEg = ImageSource.FromFile("battery_half.png");
            }
            else
            {
                BleBatteryEg = ImageSource.FromFile("battery_full.png");
            }

            // A charge of 0 still shows the empty image, but the text is blank instead of "0%".
            if (battery == 0)
            {
                BatteryPercent = NoInformationGetNaBlank;
            }
            else
            {
                // Alignment 1 sets only a minimum width, so 55 renders as "55%".
                BatteryPercent = $"{battery,1 }%";
            }
        }

        private async void SettingsClick()
        {
            try
            {
                // Passes this instance itself along with its MAC. Any exception raised here is
                // shown in a modal error dialog instead of propagating.
                var navParams = new NavigationParameters
                {
                    {SettingDeviceItemKey, this},
                    {SettingMacAddressKey, MacAddress}
                };

                NavigateAsync("BleSettingsPage", navParams);
            }
            catch (System.Exception e)        
            {
                await Helpers.PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, e.Message, Enums.DialogType.Error);
            }
        }

        private void IdentifyClick()
        {
            // Does nothing unless connected. It builds the 0x86 write command for this MAC and
            // hands its bytes to BLEWrapper as a write request.
            if (DeviceConnState == ConnStatus.StatusConnected)
            {
                var commandWrite = new BleAgent.Command.WriteCommand.WriteCommand();

                var command86 = commandWrite.Get0x86Command(MacAddress).GetBytes();

                BLEWrapper.GetInstance().SendData2Device(MacAddress, command86,
                    BleAgent.Command.CommandQueue.CommandRequest.Type.Write, BleAgent.Command.CommandQueue.CommandRequest.PhonePlatformType.Android);
            }
        }

        /// <summary>
        /// Copies Battery_status from the shared entry; without an entry, BatteryStatus keeps its
        /// previous value.
        /// </summary>
        private void SetDeviceStatus()
        {
            var device = DeviceManager.GetInstance().GetDevice(MacAddress);

            if (device == null) return;

            BatteryStatus = device.Battery_status;
        }

        /// <summary>
        /// 設置modelnumber對應電池圖片
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="branding"></param>
        /// <returns></returns>
        public static ImageSource SetBatteryImage(string modelNumber, IBrandDesign branding)
        {
            ImageSource imageSource;

            if (string.IsNullOrEmpty(modelNumber))
            {
                return branding.BleDeviceItemIcon;
            }

            modelNumber = modelNumber.ToUpper();

            switch (modelNumber)
            {
                case "GL400BT":
                    imageSource = ImageSource.FromFile("GW_GL400BT.png");
                    break;
                case "GL400":
                    imageSource = ImageSource.FromFile("GW_GL400_2936002.png");
                    break;
                case "82V220":
                    imageSource = ImageSource.FromFile("Lanvovo_82V220_2900086.png");
                    break;
                case "82V430":
                    imageSource = ImageSource.FromFile("Lanvovo_82V430_2900286.png");
                    break;
                case "82VH860":
                    imageSource = ImageSource.FromFile("Lanvovo_82VH860_2903586.png");
                    break;
                case "82V860":
                    imageSource = ImageSource.FromFile("Lanvovo_82V860_2903686.png");
                    break;
                case "GLW300":
                    imageSource = ImageSource.FromFile("Lanvovo_GLW300_2921202.png");
                    break;
                case "GLW600":
                    imageSource = ImageSource.FromFile("Lanvovo_GLW600_2921402.png");
                    break;
                case "GL860":
                    imageSource = ImageSource.FromFile("GW_GL860_2936202.png");
                    break;
                case "BAM706":
                    imageSource = ImageSource.FromFile("GW_BAM706_2938702.png");
                    break;
                case "BAM704":
                    imageSource = ImageSource.FromFile("GW_BAM704_2938502.png");
                    break;
                case "40V110":
                    imageSource = ImageSource.FromFile("Lanvovo_40V110.png");
                    break;
                case "40V220":
                    imageSource = ImageSource.FromFile("Lanvovo_40V220.png");
                    break;
                case "L-300":
                    imageSource = ImageSource.FromFile("GW_L_300_2929602.png");
                    break;
                case "L-600":
                    imageSource = ImageSource.FromFile("GW_L_600_2929702.png");
                    break;
                case "2902473":
                    imageSource = ImageSource.FromFile("GW_40V3A_2902473.png");
                    break;
                case "2902573":
                    imageSource = ImageSource.FromFile("GW_40V6A_2902573.png");
                    break;
                case "BAF731":
                    imageSource = ImageSource.FromFile("GW_BAF731_2916402.png");
                    break;
                case "BAF734":
                    imageSource = ImageSource.FromFile("GW_BAF734_2916502.png");
                    break;
                case "LB40A300":
                    imageSource = ImageSource.FromFile("GW_LB40A300_2924702.png");
                    break;
                case "LB40A600":
                    imageSource = ImageSource.FromFile("GW_LB40A600_2924802.png");
                    break;
                default:
                    imageSource = branding.BleDeviceItemIcon;
                    break;

            }
            return imageSource;
        }

        /// <summary>
        /// Without a DeviceManager entry, BleLockState keeps its previous value.
        /// </summary>
        private void ChangeBleLockState()
        {
            var device = DeviceManager.GetInstance().GetDevice(MacAddress);

            if (device == null) return;

            BleLockState = device.Is_battery_lock;
        }


        public enum ConnStatus
        {
            StatusDisconnected,
            StatusConnecting,
            StatusConnected

        }

        /// <summary>
        /// 網絡通訊正常情況下
        /// 獲取最新設備信息，數據上傳服務器
        /// </summary>
        /// <param name="isLastData_0x1f">是否為0x1f數據長度的最後一個數據段，若是則需要
        /// 上傳數據</param>
        public void Refresh(bool isLastData_0x1f = false)
        {
            // BatteryStatus is first taken from the device. When not connected, the next step
            // overrides it with -1 and blanks the percent. ChangeBleLockState then overrides it
            // with -2 if locked, so a locked, disconnected device ends at -2.
            SetDeviceStatus();
            UpdateBatteryValue();
            SetDeviceConnStatus();
            ChangeBleLockState();

            if (isLastData_0x1f)
            {
                // Uploads on a worker thread without waiting. Callers get control back before the
                // server calls finish.
                Task.Run(() =>
                {
                    var device = DeviceManager.GetInstance().GetDevice(MacAddress);

                    _deviceService.SetDeviceDatapoint(ViewModels.Generic.Ble.DataPoint.DataPointUtils.GetJsonFromDevice(device));

                    IDictionary<string, Object> lockAbout = new Dictionary<string, Object>();

                    // lock_account is always sent. It holds the account only when the device is
                    // locked and has one; otherwise it is an empty string.
                    if (device.Is_battery_lock && string.IsNullOrEmpty(device.LockAccount) == false)
                    {
                        lockAbout.Add("lock_account", device.LockAccount);
                    }
                    else
                    {
                        lockAbout.Add("lock_account", "");
                    }
                    
                    _deviceService.SetDeviceExtendAttribute(device.DeviceID, lockAbout);

                });
                
            }
        }

        /// <summary>
        /// Measures local now against the Unix epoch converted to local time. It returns elapsed
        /// milliseconds as a double, used as the third field of the 0x0F location string.
        /// </summary>
        private double GetNowTimestamp()
        {
            var st = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

            return (System.DateTime.Now - st).TotalMilliseconds;
        }
    }


}
