/*
 * Backs a device info tab that shows identity and usage figures and handles a warranty receipt
 * photo. OnNavigatingTo fills the text fields from the DeviceManager device, showing "N/A" for
 * missing or zero values. TakePhone captures a photo into mediaFile and uploads it directly when
 * no receipt is on record. If a receipt URL exists, it shows a confirmation modal tagged
 * RE_TAKE_PICTURE, and OnNavigatedTo performs the upload when that modal returns uncanceled.
 * ShowWarrantyReceipt displays the receipt from memory or downloads it from the stored URL.
 * DFUpdata sends the device to the firmware update page only while it is connected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Thirdparty.DFUUpdata.Model;
using ApplicationModels.Translation;
using BleAgent;
using static BleAgent.BLEDeviceOperator;
using BleAgent.Command;
using BleAgent.Command.CommandQueue;
using BleAgent.Command.WriteCommand;
using BleAgent.Log;
using BleAgent.Models;
using ObreNex.Constants;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewDTO.BleDeviceItem;
using ObreNex.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Net;
using System.Threading.Tasks;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public  class BleTabInfoPageViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// Assigned on a pool thread by RefreshView and read by the command handlers, which
        /// dereference it for its DeviceID or MacAddress.
        /// </summary>
        MyBatteryDevice device;
        /// <summary>
        /// Holds the last captured photo after TakeWarrantyReceiptPhoto returns, so
        /// ReplaceWarrantyReceiptPhoto can upload it later when the confirmation modal returns
        /// through OnNavigatedTo.
        /// </summary>
        MediaFile mediaFile;
        readonly IBleDeviceService _deviceService;
        ImageSource _bleTakePhoto;
        ImageSource _bleBtnBackImage;
        ImageSource _warrantyReceiptImg;
        string _serial_num;
        string _deviceFirmwareVersion;
        string _modelNumber;
        string _production_date;
        string _charge_discharge_num;
        string _charger_insert_num;
        bool _isVisibleWarrantyReceipt;
        /// <summary>
        /// Cache of the receipt URL. It is fetched only while empty, so a null or empty answer is
        /// asked for again on the next use.
        /// </summary>
        string ReceiptPictureUrl = string.Empty;
        /// <summary>
        /// Operation tag passed to the replace-confirmation modal and compared in OnNavigatedTo to
        /// tell that modal's result from other navigation.
        /// </summary>
        static readonly string RE_TAKE_PICTURE = "reTakePicture";
        ObservableCollection<BleToolsImgItem> _toolsList;

        public DelegateCommand TakePhone { get; private set; }
        public DelegateCommand ShowWarrantyReceipt { get; private set; }
        public DelegateCommand BackInfoPage { get; private set; }
        public DelegateCommand DFUpdata { get; private set; }

        public ImageSource BleTakePhoto
        {
            get { return _bleTakePhoto; }
            set { SetProperty(ref _bleTakePhoto, value); }
        }

        public ImageSource BleBtnBackImage
        {
            get { return _bleBtnBackImage; }
            set { SetProperty(ref _bleBtnBackImage, value); }
        }

        public ImageSource WarrantyReceiptImg
        {
            get { return _warrantyReceiptImg; }
            set { SetProperty(ref _warrantyReceiptImg, value); }
        }

        public string Serial_num
        {
            get { return _serial_num; }
            set { SetProperty(ref _serial_num, value); }
        }

        public string DeviceFirmwareVersion
        {
            get { return _deviceFirmwareVersion; }
            set { SetProperty(ref _deviceFirmwareVersion, value); }
        }

        public string ModelNumber
        {
            get { return _modelNumber; }
            set { SetProperty(ref _modelNumber, value); }
        }

        public string Production_date
        {
            get { return _production_date; }
            set { SetProperty(ref _production_date, value); }
        }

        public string Charge_discharge_num
        {
            get { return _charge_discharge_num; }
            set { SetProperty(ref _charge_discharge_num, value); }
        }

        public string Charger_insert_num
        {
            get { return _charger_insert_num; }
            set { SetProperty(ref _charger_insert_num, value); }
        }

        public bool IsVisibleWarrantyReceipt
        {
            get { return _isVisibleWarrantyReceipt; }
            set { SetProperty(ref _isVisibleWarrantyReceipt, value); }
        }

        public ObservableCollection<BleToolsImgItem> ToolsList
        {
            get { return _toolsList; }
            set
            {
                SetProperty(ref _toolsList, value);
            }
        }

        public BleTabInfoPageViewModel(INavigationService navigationService, IBrandDesign branding, IBleDeviceService deviceService) : base(navigationService)
        {
            _deviceService = deviceService;
            BleTakePhoto = branding.BleTakePhoto;
            BleBtnBackImage = ImageSource.FromFile("black_back.png");
            TakePhone = new DelegateCommand(TakeWarrantyReceiptPhoto);
            ShowWarrantyReceipt = new DelegateCommand(ShowWarrantyReceiphtPhoto);
            BackInfoPage = new DelegateCommand(BackWarrantyInfoPage);
            DFUpdata = new DelegateCommand(DFUpdataComm);
            ToolsList = new ObservableCollection<BleToolsImgItem>();
            // Same pattern as the GPS tab: each message appends the whole static tool list on the
            // main thread without clearing existing entries.
            MessagingCenter.Subscribe<object>(this, MessageCenterMessageNames.MESSAGE_SET_TOOLSLIST_DATA, (obj) => {
                foreach (var item in BleTabSettingPageViewModel.bleToolsImgs)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToolsList.Add(item);
                    });
                }
            });
        }

        /// <summary>
        /// Opens the camera with cropping allowed and a medium size, saving under a fixed directory
        /// and file name, so later captures reuse the same name.
        /// </summary>
        async Task<MediaFile> GetMediaFile()
        {
            IMedia media = CrossMedia.Current;
            StoreCameraMediaOptions options = new StoreCameraMediaOptions()
            {
                AllowCropping = true,
                PhotoSize = PhotoSize.Medium,
                Directory = "myReceiptPhoto",
                Name = "warrantyReceipt.jpg",
            };
            return await media.TakePhotoAsync(options);
        }

        async void TakeWarrantyReceiptPhoto()
        {
            try
            {
                // The Media plugin must be initialized before IsCameraAvailable and
                // IsTakePhotoSupported give meaningful values.
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleSetInfoNoCameraTitle,
                                                     AppLanguage.BleSetInfoNoCameraContent, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
                    return;
                }

                // Only Android wraps the capture in a loading overlay; disposing the using block
                // removes it once the camera returns.
                if (Device.RuntimePlatform.Equals("Android"))
                {
                    using (UserDialogs.Instance.Loading())
                    {
                        mediaFile = await GetMediaFile();
                    }
                }
                else
                {
                    mediaFile = await GetMediaFile();
                }

                // A null mediaFile means nothing was captured, and the method ends without a
                // dialog.
                if (mediaFile != null)
                {

                    // The stored URL is looked up only when none is cached yet, deciding whether
                    // the photo is a first upload or a replacement.
                    if (string.IsNullOrEmpty(ReceiptPictureUrl))
                    {
                       ReceiptPictureUrl = await GetBatteryReceiptPicture(this.device.DeviceID);
                    }
                    if (string.IsNullOrEmpty(ReceiptPictureUrl))
                    {
                        ReplaceWarrantyReceiptPhoto();
                    }
                    else
                    {
                        // Passes RE_TAKE_PICTURE as the operation, so the actual upload happens in
                        // OnNavigatedTo after the user confirms.
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabInfoReplaceImageHead,
                                                    AppLanguage.BleTabInfoReplaceImageContent, DialogType.ScanWarning, "OK", RE_TAKE_PICTURE, true);
                    }
                }

            }
            catch (Plugin.Media.Abstractions.MediaPermissionException mpex)
            {
                // A camera permission refusal shows the same no-camera dialog as the
                // missing-camera case; other exceptions are only logged.
                MyLog.ShowLine(mpex.ToString());
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleSetInfoNoCameraTitle,
                                                 AppLanguage.BleSetInfoNoCameraContent, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
            }
            catch (Exception ex)
            {
                MyLog.ShowLine(ex.ToString());
            }
        }

        async void ReplaceWarrantyReceiptPhoto()
        {
            try
            {
                // A null mediaFile makes the method do nothing, for example when OnNavigatedTo
                // confirms a replacement but no photo was kept.
                if (mediaFile != null)
                {
                    var current = Connectivity.NetworkAccess;
                    // Only full Internet access counts; limited or captive access gets the
                    // connection-problem dialog.
                    if (current == NetworkAccess.Internet)
                    {
                        bool saveSuccess = false;
                        using (UserDialogs.Instance.Loading())
                        {
                            // The upload name is the last path segment, so
                            // ".../myReceiptPhoto/warrantyReceipt.jpg" uploads as
                            // "warrantyReceipt.jpg".
                            string[] pathList = mediaFile.Path.Split('/');
                            var result = await _deviceService.SetWarrantyReceiptPhoto(pathList.Last(), "jpg", mediaFile.GetStream());
                            if(result.Type == ResultType.Success)
                            {
                                // Success needs both steps: the upload must return a
                                // "download_url", and that URL must be saved as the device's
                                // "receipt_picture" extended attribute. Any other outcome leaves
                                // saveSuccess false.
                                if (result.Data.ContainsKey("download_url"))
                                {
                                    IDictionary<string, object> map = new Dictionary<string, object>();
                                    map.Add("receipt_picture", result.Data["download_url"]);
                                    var res = await _deviceService.SetDeviceExtendAttribute(this.device.DeviceID, map);
                                    if(res.Type == ResultType.Success)
                                    {
                                        saveSuccess = true;
                                    }
                                }
                            }
                        }

                        // Checked after the using block, so the loading overlay is gone before the
                        // error modal opens.
                        if(!saveSuccess)
                        {
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                                    AppLanguage.BleSetInfoUploadFaildText, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
                            return;
                        }
                        // The stream factory reopens the local photo each time the image loads, so
                        // the new receipt shows without a download.
                        WarrantyReceiptImg = ImageSource.FromStream(() =>
                        {
                            return mediaFile.GetStream();
                        });

                        ShowAlertInfoDialog(AppLanguage.BleSetInfoUploadSuccessText);
                    }
                    else
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                    AppLanguage.ConnectionProblems, DialogType.Error, "OK", null);
                    }
                }
            }
            catch (Plugin.Media.Abstractions.MediaPermissionException mpex)
            {
                MyLog.ShowLine(mpex.ToString());
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleSetInfoNoCameraTitle,
                                                 AppLanguage.BleSetInfoNoCameraContent, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
            }
            catch (Exception)
            {
                // Any other exception during upload, including a network failure inside the
                // service calls, ends in the generic upload-failed dialog.
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                        AppLanguage.BleSetInfoUploadFaildText, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
            }
        }

        /// <summary>
        /// Returns null when the service call fails; a successful call can still yield a null or
        /// empty ReceiptPicture, which callers treat as no receipt on record.
        /// </summary>
        async Task<string> GetBatteryReceiptPicture(int deviceId)
        {
            var res = await _deviceService.GetDeviceExtendAttribute(deviceId);
            if (res.Type != ResultType.Success)
            {
                return null;
            }
            return res.Data.ReceiptPicture;
        }

        async void ShowWarrantyReceiphtPhoto()
        {
            // A receipt already in memory, loaded earlier or just uploaded, is shown at once
            // without network access.
            if (WarrantyReceiptImg == null)
            {
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    try
                    {
                        using (UserDialogs.Instance.Loading())
                        {

                            if (string.IsNullOrEmpty(this.ReceiptPictureUrl))
                            {
                                this.ReceiptPictureUrl = await GetBatteryReceiptPicture(this.device.DeviceID);
                            }
                            // An empty URL after the lookup means no receipt exists; the return
                            // also ends the using block and clears the loading overlay.
                            if (string.IsNullOrEmpty(this.ReceiptPictureUrl))
                            {
                                ShowAlertDialog(AppLanguage.BleNotWarrantyReceipt);
                                return;
                            }

                            using (WebClient client = new WebClient())
                            {
                                // Downloads the whole image synchronously into a byte array while
                                // the overlay is shown; the factory wraps those bytes in a new
                                // MemoryStream on each load.
                                var receipt = client.DownloadData(this.ReceiptPictureUrl);
                                WarrantyReceiptImg = ImageSource.FromStream(() => {
                                    return new MemoryStream(receipt);
                                });
                            }
                            IsVisibleWarrantyReceipt = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Every failure in the lookup or download, whatever its cause, shows the
                        // network-error text.
                        ShowAlertDialog(AppLanguage.BleDFUNetWorkErrorText);
                    }
                }
                else
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                AppLanguage.ConnectionProblems, DialogType.Error, "OK", null);
                }
            }
            else
            {
                IsVisibleWarrantyReceipt = true;
            }
        }

        /// <summary>
        /// Marshals the warning modal to the main thread and does not wait for it, so callers go on
        /// while it is open.
        /// </summary>
        void ShowAlertDialog(string msg)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                                msg, DialogType.ScanWarning, AppLanguage.BleOk, null);
            });
        }

        /// <summary>
        /// Shows an information modal whose title carries the message and whose body is empty;
        /// callers do not wait for it.
        /// </summary>
        void ShowAlertInfoDialog(string title)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupDialogHelper.ShowModal(_navigationService, title,
                                                "", DialogType.Information, AppLanguage.BleOk, null);
            });
        }

        async void DFUpdataComm()
        {
            if (device == null) return;
            MyConnectionProgress connState = BLEWrapper.GetInstance().GetDeviceConnStatus(device.MacAddress);
            // Firmware update is offered only when BLEWrapper reports the device as CONNECTED;
            // every other state shows the no-connection dialog.
            if (connState != MyConnectionProgress.CONNECTED)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                AppLanguage.BleSetChangeLockMsgNoConn, DialogType.Error, "OK", null, false, DialogBtnImageSet.ImageVisibleLeft);
                return;
            }

            // A version of 0 is the same unknown value RefreshView shows as "N/A". In that case
            // the Get0x87Command bytes are written to the device before navigating, and the
            // navigation does not wait for a reply.
            if (device.Battery_mcu_version == 0)
            {
                byte[] command = new WriteCommand().Get0x87Command(device.MacAddress).GetBytes();
                BLEWrapper.GetInstance().SendData2Device(device.MacAddress, command, CommandRequest.Type.WRITE);
            }

            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("macAddress", device.MacAddress);
            // The update page receives only the MAC address; NavigateAsync is not awaited.
            NavigateAsync("BleDFUStartPage", navParams);
        }

        void BackWarrantyInfoPage()
        {
            // Only hides the receipt overlay; WarrantyReceiptImg is kept, so reopening it needs no
            // download.
            if (IsVisibleWarrantyReceipt)
            {
                IsVisibleWarrantyReceipt = false;
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Both keys must be present, and the casts assume a bool and a string. Only an
            // uncanceled result tagged RE_TAKE_PICTURE starts the upload of the kept photo.
            if (parameters.ContainsKey("operation") && parameters.ContainsKey("isCanceled"))
            {
                if (!(bool)parameters["isCanceled"] && (string)parameters["operation"] == RE_TAKE_PICTURE)
                {
                    ReplaceWarrantyReceiptPhoto();
                }
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("macAddress"))
            {
                string macAddress = (string)parameters["macAddress"];
                // The view is refreshed only when a MAC address is passed; otherwise the fields
                // keep their earlier values.
                RefreshView(macAddress);
            }
        }

        private void RefreshView(string macAddress)
        {
            // The device lookup runs on a pool thread; the bindable properties are set on the main
            // thread. A missing device leaves device null and the fields unchanged.
            Task.Run(() => {
                device = DeviceManager.GetInstance().GetDevice(macAddress);
                if (device == null) return;
                string NOINFORMATION_GET_NA = "N/A";
                Device.BeginInvokeOnMainThread(() =>
                {
                    Serial_num = string.IsNullOrEmpty(device.Serial_num) ? NOINFORMATION_GET_NA : device.Serial_num;
                    // Numeric zero counts as unknown, so a value of 0 shows "N/A" while 12 shows
                    // "12"; Charge_discharge_num and Charger_insert_num below follow the same
                    // rule.
                    DeviceFirmwareVersion = device.Battery_mcu_version == 0 ? NOINFORMATION_GET_NA : string.Format("{0}", device.Battery_mcu_version);
                    ModelNumber = string.IsNullOrEmpty(device.ModelNumber) ? NOINFORMATION_GET_NA : device.ModelNumber;
                    Production_date = string.IsNullOrEmpty(device.Production_date) ? NOINFORMATION_GET_NA : device.Production_date;
                    Charge_discharge_num = device.Charge_discharge_num == 0 ? NOINFORMATION_GET_NA : string.Format("{0}", device.Charge_discharge_num);
                    Charger_insert_num = device.Charger_insert_num == 0 ? NOINFORMATION_GET_NA : string.Format("{0}", device.Charger_insert_num);
                });
            });
        }
    }
}
