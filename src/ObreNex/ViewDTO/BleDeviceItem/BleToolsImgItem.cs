/*
 * Bindable item for one tool image, holding an image URL and a model number. Its command sends
 * whatever string parameter it receives through MessagingCenter under MESSAGE_GOTO_TOOLSPAGE, with
 * this item as sender, so the page change is left to whoever subscribes.
 */
using ObreNex.Constants;
using ObreNex.ViewModels.Generic;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewDTO.BleDeviceItem
{
    public class BleToolsImgItem : BaseViewModel
    {

        private DelegateCommand<string> _imageToolsTypeComm;

        private string _imgUrl;

        private string _toolsModelNumber;
        public DelegateCommand<string> ImageToolsTypeComm
        {
            get => _imageToolsTypeComm;
            set => SetProperty(ref _imageToolsTypeComm, value);
        }

        public string ImageUrl
        {
            get => _imgUrl;
            set => SetProperty(ref _imgUrl, value);
        }

       

        public string ToolsModelNumber { get => _toolsModelNumber; set => SetProperty(ref _toolsModelNumber, value); }

        public BleToolsImgItem(INavigationService navigationService) : base(navigationService)
        {
            ImageToolsTypeComm = new DelegateCommand<string>(ShowImageToolsTypeList);
        }

        /// <summary>
        /// The model number comes from the command parameter, not from ToolsModelNumber, so the two
        /// values are independent.
        /// </summary>
        private void ShowImageToolsTypeList(string toolsModelNumber)
        {
            MessagingCenter.Send<object, string>(this, MessageCenterMessageNames.MESSAGE_GOTO_TOOLSPAGE, toolsModelNumber);
        }
    }


}
