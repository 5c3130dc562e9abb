/*
 * Backs a settings tab for one battery device, looked up by MAC address. It lets the user rename
 * the device, toggle a battery lock and unsubscribe the battery, and it loads tool images for the
 * device's model. OnNavigatingTo loads the device from DeviceManager, seeds the bound properties
 * and starts the tool-image fetch. The commands go through SaveDeviceSettings, which either writes
 * JSON extend attributes or unsubscribes through the device service. A lock change writes the
 * server attribute first, then sends a one-time BLE write command, then flips the local lock flag
 * and account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BleAgent;
using static BleAgent.BLEDeviceOperator;
using BleAgent.Command.CommandQueue;
using BleAgent.Command.WriteCommand;
using BleAgent.Models;
using Rg.Plugins.Popup.Extensions;
using ObreNex.Constants;
using ObreNex.Helpers;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using ApplicationInterfaces.Services;
using ApplicationInterfaces.Repositories;
using ApplicationModels.Translation;
using ApplicationModels.DataResult;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Enums;
using ObreNex.Enums;
using ObreNex.ViewDTO.BleDeviceItem;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public class BleTabSettingPageViewModel : BaseViewModel, INavigationAware
    {
//=======================공구 추가부분=============
        public static List<BleToolsImgItem> bleToolsImgs = new List<BleToolsImgItem>();

        /// <summary>
        /// Selects which branch SaveDeviceSettings runs.
        /// </summary>
        public enum SettingsType
        {
            Name = 1,
            Lock = 2,
            RemoveBattery = 3,
        }

        #region Const
        /// <summary>
        /// Base on Json-Extend-Attribute column names
        /// extend attribute : { 'lock': 'lock_account', 'device_name': 'my_device_name' }
        /// </summary>
        private const string DialogOperationRemoveBattery = "RemoveBattery";
        public const string LockAccountKey = "lock_account";
        private const string DeviceNameKey = "device_name";


        private readonly string LockImageName = "BleLock.png";
        private readonly string UnlockImageName = "BleUnLock.png";
        #endregion

        #region Properties
        /// <summary>
        /// Assigned only in OnNavigatingTo and null until then, which is why several methods check
        /// it before use.
        /// </summary>
        private BleAgent.Models.MyBatteryDevice device;
        private readonly IBleDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        private readonly IBleToolsService _bleToolsService;

        //배터리 변경 사항 Save버튼을 활성화 할 것인가?
        private bool _isOkBtnEnabled;
        private ImageSource _lockImage; //<==공구절약모드 lock,unlock image
        /// <summary>
        /// Last saved name; the BleDeviceName setter compares against it to decide whether saving
        /// is allowed.
        /// </summary>
        private string _oldName = string.Empty; //<=== 디바이스 이름 변경
        private string _bleDeviceName = string.Empty;  //<==디바이스 이름
        private bool _bleIsLock;             //<==공구 절약모드
        private bool _bleIsShowToolsListTitle;  //<== 공구 리스트 타이틀 보여줌
        private ObservableCollection<BleToolsImgItem> _toolsList;
        #endregion

        #region Commands
        public DelegateCommand ChangeName { get; }
        #endregion
        #region Binding Properties
        public string BleDeviceName
        {
            get => _bleDeviceName;
            set
            {
                SetProperty(ref _bleDeviceName, value);

                // Save is enabled only for a non-empty name that differs from the last saved one:
                // with a saved name of "Pack A", typing "Pack A" or clearing the field disables
                // it, and "Pack B" enables it.
                if (value != _oldName && !string.IsNullOrEmpty(value))
                    IsOkBtnEnabled = true;
                else
                    IsOkBtnEnabled = false;
            }
        }    //<====디바이스 이름
        public bool IsOkBtnEnabled
        {
            get => _isOkBtnEnabled;
            set => SetProperty(ref _isOkBtnEnabled, value);
        }
        public ImageSource LockImage
        {
            get => _lockImage;
            set => SetProperty(ref _lockImage, value);
        }   //<==공구절약모드 lock()
        /// <summary>
        /// Holds the state the user asked for, while device.Is_battery_lock holds the device's
        /// actual state; StartChangeLock compares the two, and the setter swaps the lock image to
        /// match.
        /// </summary>
        public bool BleIsLock
        {
            get => _bleIsLock;
            set
            {
                SetProperty(ref _bleIsLock, value);
                if (value)
                {
                    LockImage = ImageSource.FromFile(LockImageName);
                }
                else
                {
                    LockImage = ImageSource.FromFile(UnlockImageName);
                }
            }
        }     //<==공구 절약모드
        public bool BleIsShowToolsLIstTitle
        {
            get => _bleIsShowToolsListTitle;
            set => SetProperty(ref _bleIsShowToolsListTitle, value);
        }     //<==공구 리스트 타이틀 보여줌
        public ObservableCollection<BleToolsImgItem> ToolsList
        {
            get => _toolsList;
            set
            {
                SetProperty(ref _toolsList, value);
            }
        }  //<==공구 리스트 이미지 경로다

        #endregion
        #region Commands
        public DelegateCommand ChangeLockState { get; }
        public DelegateCommand RemoveBattery { get; }
        #endregion

        public BleTabSettingPageViewModel(INavigationService navigationService
            , IBleDeviceService deviceService
            , IBleToolsService bleToolsService
            , IUserRepository userRepository)
            : base(navigationService)
        {
            _deviceService = deviceService;
            _bleToolsService = bleToolsService;
            _userRepository = userRepository;

            ChangeName = new DelegateCommand(DoChangeName);
            ChangeLockState = new DelegateCommand(DoChangeLockState);
            RemoveBattery = new DelegateCommand(DoRemoveBattery);
            ToolsList = new ObservableCollection<BleToolsImgItem>();
        }


        //=======================공구 추가부분===================
        private void GetToolsImges()
        {
            Task bleToolsTask = Task.Run(async () => {
                try
                {
                    // The brand is fixed and the language comes from the current culture; the
                    // model number is null if no device has been loaded.
                    string brand = "Lanvovo"; //기종별 브렌드 구하기
                    string language = AppLanguage.Culture.Name;
                    Result<List<ToolsInfoResponse>> result = await _bleToolsService.GetToolsImageList(device?.ModelNumber, language, brand);
                    // The shared list is cleared before the result is checked, so a failed fetch
                    // leaves it empty; ToolsList itself is not cleared here.
                    bleToolsImgs.Clear();
                    if (result.Type == ResultType.OK)
                    {
                       foreach (ToolsInfoResponse item in result.Data)
                       {
                                BleToolsImgItem bleToolsImgItem = new BleToolsImgItem(NavigationService)
                                {
                                    ImageUrl = item.ImageUrl,
                                    ToolsModelNumber = item.ToolsModelNumber
                                };
                                bleToolsImgs.Add(bleToolsImgItem);
                                // ToolsList is bound to the UI, so each add is posted to the main
                                // thread.
                                Device.BeginInvokeOnMainThread(() => {
                                    ToolsList.Add(bleToolsImgItem);
                               });
                       }

                        Device.BeginInvokeOnMainThread(() => {                            
                            if (result.Data.Count > 0)
                                BleIsShowToolsLIstTitle = true;
                            else
                                BleIsShowToolsLIstTitle = false; });
                    }

                // Sent after any completed fetch, including a non-OK result; an exception skips
                // it.
                MessagingCenter.Send<object>(this, MessageCenterMessageNames.MESSAGE_SET_TOOLSLIST_DATA);
                }
                catch (Exception )
                {

                }

            });
        }


        /// <summary>
        /// On success the new name becomes the baseline for the save-button check and the button is
        /// disabled; on failure the name and button state stay as they were.
        /// </summary>
        async void DoChangeName()
        {
            if (!await SaveDeviceSettings(SettingsType.Name, false))
            {
                return;
            }
            _oldName = BleDeviceName;
            device.DeviceName = BleDeviceName;
            IsOkBtnEnabled = false;
        }

        /// <summary>
        /// The toggle has already changed BleIsLock before this runs, so a failed change flips it
        /// back to match the device.
        /// </summary>
        private async void DoChangeLockState()
        {
            var result = await StartChangeLock();
            if (!result)
            {
                BleIsLock = !BleIsLock;
            }
        }
        /// <summary>
        /// Returns true when there is nothing to change or the change succeeded, and false when
        /// there is no device, the lock belongs to another account, BLE is disconnected or the
        /// server save fails.
        /// </summary>
        private async Task<bool> StartChangeLock()
        {
            if (device == null) return false;
            // The device is already in the requested state.
            if (device.Is_battery_lock == BleIsLock) return true;

            var email = _userRepository.Account;
            var remoteLockAccount = device.LockAccount;

            // A battery locked under a different account than the signed-in one cannot be changed
            // from here.
            if (device.Is_battery_lock && remoteLockAccount != null && !remoteLockAccount.Equals(email))
            {
                await PopupDialogHelper.ShowModal(this.NavigationService, 
                    AppLanguage.BleTabSettingErrorDialogHeadText,
                    AppLanguage.BleSetLockAccountNotMatch,
                    DialogType.Error,
                    "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
                return false;
            }

            // The connection is checked before the server attribute is written, so the server is
            // not updated when the BLE command cannot be sent.
            if (!BLEWrapper.GetInstance().IsDeviceConnected(device.MacAddress))
            {
                await PopupDialogHelper.ShowModal(this.NavigationService, 
                    AppLanguage.BleTabSettingErrorDialogHeadText,
                    AppLanguage.BleSetChangeLockMsgNoConn,
                    DialogType.Error,
                    "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
                return false;
            }

            // SaveDeviceSettings reads device.Is_battery_lock before it is flipped below and
            // writes the attribute value for the new state.
            var result = await SaveDeviceSettings(SettingsType.Lock,false);
            if (!result)
            {
                return false;
            }

            // The command is chosen from the state before the toggle: a locked device gets 0x81,
            // an unlocked one gets 0x82.
            if (device.Is_battery_lock)
            {
                var command0x81 = new WriteCommand().Get0x81Command().GetBytes();
                BLEWrapper.GetInstance().SendData2Device(device.MacAddress, command0x81, CommandRequest.Type.OneTime);
            }
            else
            {
                var command0x82 = new WriteCommand().Get0x82Command().GetBytes();
                BLEWrapper.GetInstance().SendData2Device(device.MacAddress, command0x82, CommandRequest.Type.OneTime);
            }

            if (result)
            {
                // The local state is flipped only after the command is sent; the lock account
                // becomes the user's account when now locked and empty when unlocked, matching
                // what SaveDeviceSettings wrote.
                device.Is_battery_lock = !device.Is_battery_lock;
                var lockAccount = device.Is_battery_lock ? email : "";
                device.LockAccount = lockAccount;
            }

            return result;
        }

        /// <summary>
        /// A locked battery cannot be removed and gets an error popup; otherwise a confirmation
        /// popup is shown, and its answer comes back through OnNavigatedTo.
        /// </summary>
        async void DoRemoveBattery()
        {
            if (device.Is_battery_lock)
            {
                await PopupDialogHelper.ShowModal(this.NavigationService,
                    AppLanguage.BleTabSettingErrorDialogHeadText,
                    AppLanguage.BleTabSettingErrorContextText,
                    DialogType.Error,
                    AppLanguage.BleOk,null, false, DialogBtnImageSet.ImageVisibleLeft);
                return;
            }


            await PopupDialogHelper.ShowModal(this.NavigationService,
                AppLanguage.BleRemoveBatteryTitle,
                AppLanguage.BleRemoveBatteryMessage,
                DialogType.ScanWarning,
                AppLanguage.BleOk,
                DialogOperationRemoveBattery, true, DialogBtnImageSet.ImageVisibleRight);
        }



        /// <summary>
        /// Shows a loading indicator for the whole call. It returns false for a missing device, an
        /// empty account in the Lock branch, or a failed save whose bundled error text is
        /// non-empty, and true otherwise. Only the Name and Lock branches set res, so after the
        /// RemoveBattery branch the method returns true.
        /// </summary>
        async Task<bool> SaveDeviceSettings(SettingsType type, bool showPinPop)
        {
            if (device == null) return false;
            using (var loading = UserDialogs.Instance.Loading(
                AppLanguage.SavingSettings, null, null, true))
            {
                Result<ReturnCode> res = null;
                switch (type)
                {
                    case SettingsType.Name:

                        IDictionary<string, object> mapName = new Dictionary<string, object>();
                        mapName.Add(DeviceNameKey, BleDeviceName);

                        res = await _deviceService.SetDeviceExtendAttribute(
                               device.DeviceID, mapName);
                        if(res.Type!=ResultType.OK)    
                          await PopupDialogHelper.ShowModal(this.NavigationService,
                        AppLanguage.Error,
                        AppLanguage.SettingSetDeviceNameError,DialogType.Error,
                        "OK",null, true, DialogBtnImageSet.None);




                        break;
                    case SettingsType.Lock:
                        var deviceId = device.DeviceID;
                        var email = _userRepository.Account;
                        if (string.IsNullOrEmpty(email))
                        {
                            return false;
                        }

                        // Writes the value for the state after the toggle: a locked device gets an
                        // empty account (unlock), an unlocked one gets the user's account (lock).
                        var lockAccount = device.Is_battery_lock ? "" : email;
                        IDictionary<string, object> mapLockAccount = new Dictionary<string, object>();
                        mapLockAccount.Add(LockAccountKey, lockAccount);

                        res =
                            await
                                _deviceService.SetDeviceExtendAttribute(
                                    deviceId, mapLockAccount);
                        break;
                    case SettingsType.RemoveBattery:
                        // A successful unsubscribe removes the device from DeviceManager and from
                        // the BLEWrapper dictionary and then navigates back; a failed one does
                        // nothing more here.
                        var result = await _deviceService.UnsubscribeDeviceAsync(device.DeviceID, _userRepository.Uid);
                        if (result.Type == ResultType.OK)
                        {
                            DeviceManager.GetInstance().RemoveDevice(device.MacAddress);
                            BLEWrapper.GetInstance().RemoveDeviceFromDic(device.MacAddress);
                            await NavigationService.GoBackAsync();
                        }
                        break;
                }

                if (res != null)
                {
                    if (res.Type != ResultType.OK)
                    {
                        // BundleErrors falls back to NoErrorDescription when the result lists no
                        // errors.
                        var errMess = BundleErrors(res.Errors);

                        if (!string.IsNullOrEmpty(errMess))
                        {
                            await PopupDialogHelper.ShowModal(this.NavigationService
                                , AppLanguage.Error
                                , errMess, DialogType.Error,"OK"
                                , null, true, DialogBtnImageSet.None);

                            return false;
                        }
                    }
                }

                return true;
            }
        }
        /// <summary>
        /// Joins the messages with newlines, so ["Timeout", "Denied"] becomes "Timeout" + NewLine +
        /// "Denied"; a null or empty list returns NoErrorDescription.
        /// </summary>
        private string BundleErrors(IEnumerable<string> errors)
        {
            if (errors == null || !errors.Any()) return AppLanguage.NoErrorDescription;

            return errors.Aggregate((a, b) => a + Environment.NewLine + b);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Handles the result of the removal confirmation popup; both keys must be present, the
        /// popup must not be canceled, and the operation must match before the unsubscribe runs.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("operation") &&
                parameters.ContainsKey("isCanceled"))
            {
                if (!(bool)parameters["isCanceled"] && (string)parameters["operation"] == DialogOperationRemoveBattery)
                {
                    await SaveDeviceSettings(SettingsType.RemoveBattery, true);
                }
            }
        }

        /// <summary>
        /// _oldName is set before BleDeviceName, so the setter sees equal values and leaves saving
        /// disabled; setting BleIsLock also picks the lock image.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("macAddress"))
            {
                var macAddress = (string)parameters["macAddress"];
                device = DeviceManager.GetInstance().GetDevice(macAddress);
                _oldName = device.DeviceName;
                BleDeviceName = _oldName;
                BleIsLock = device.Is_battery_lock;
                // Starts the fetch on a background task without awaiting it.
                GetToolsImges();
            }
        }
    }
}
