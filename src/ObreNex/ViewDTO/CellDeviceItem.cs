/*
 * Holds one device's details for display, on top of a navigation-aware base view model, and pairs
 * a map position with a radius for circles.
 */
using Xamarin.Forms.Maps;
using Prism.Navigation;
using ObreNex.ViewModels.Generic;

namespace ObreNex.ViewDTO
{
    public class CellDeviceItem : BaseViewModel
    {
        public string Sn { get; set; }
        public string Name { get; set; }
        public string ProductId { get; set; }
        public ProductType DeviceProductType { get; set; }
        public int DeviceId { get; set; }
        public string MacAddress { get; set; }

        /// <summary>
        /// Leaves every property at its default, so the strings stay null and DeviceId is 0.
        /// </summary>
        public CellDeviceItem(INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// MacAddress is not set here and stays null until assigned separately.
        /// </summary>
        public CellDeviceItem(INavigationService navigationService, string sn, string name, string productId, ProductType type, int deviceId) : base(navigationService)
        {
            Sn = sn;
            Name = name;
            ProductId = productId;
            DeviceProductType = type;
            DeviceId = deviceId;
        }

        #region -- Enums --
        /// <summary>
        /// Without explicit values, Mower is 0 and Battery is 1.
        /// </summary>
        public enum ProductType
        {
            Mower,
            Battery
        }
        #endregion
    }

    public class CustomCircle
    {
        public Position Position { get; set; }
        public double Radius { get; set; }
    }
}
