using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleTabInfoPage : ContentPage
    {
        public BleTabInfoPage()
        {
            InitializeComponent();
            OnTranslateBox();
        }



        async void OnTranslateBox()
        {
            await translatebox.TranslateTo(30, 0, 1000, Easing.Linear);
            await translatebox.TranslateTo(-30, 0, 1000, Easing.Linear);
            OnTranslateBox();
        }
    }
}
