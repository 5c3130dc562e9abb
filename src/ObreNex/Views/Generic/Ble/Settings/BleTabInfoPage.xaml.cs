/*
 * Swings translatebox 30 units right and left in a loop while the page is shown, and two flags
 * keep only one loop running and let it stop after its current cycle.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleTabInfoPage : ContentPage
    {
        bool isShown;
        bool isTranslating;

        public BleTabInfoPage()
        {
            InitializeComponent();
            OnTranslateBox();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isShown = true;
            // Prevents a second, overlapping loop if a cycle is still running.
            if (!isTranslating)
            {
                OnTranslateBox();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isShown = false;
        }

        async void OnTranslateBox()
        {
            isTranslating = true;
            // Each swing takes 1000 ms, so one full cycle lasts 2 seconds.
            await translatebox.TranslateTo(30, 0, 1000, Easing.Linear);
            await translatebox.TranslateTo(-30, 0, 1000, Easing.Linear);
            isTranslating = false;
            if (isShown)
            {
                OnTranslateBox();
            }
        }
    }
}
