/*
 * Runs a repeating pulse animation on four images while the page is visible. Each image grows to
 * double size and fades out over four seconds, then snaps back and repeats. The images start about
 * a second apart, so the pulses overlap in staggered rings.
 */
using System;

using Xamarin.Forms;

namespace ObreNex.Views.Generic.Ble.Pairing {
    public partial class BatteryPairingPage : ContentPage {

        /// <summary>
        /// Set while no animation has been started since the page last disappeared, so OnAppearing
        /// starts only one set of loops.
        /// </summary>
        private bool isScaling = true;
        private bool isShown;

        public BatteryPairingPage() {
            InitializeComponent();
        }

        private async void ScaleImage(Image image) {
            // ScaleTo returns true if cancelled; the 1 ms reset snaps back to full size.
            var isCancelled = await image.ScaleTo(2, 4000);
            if (!isCancelled) {
                await image.ScaleTo(1, 1);
            }
            // Once isShown is false, looping stops only after the current four-second cycle ends.
            if (!isCancelled && isShown) {
                ScaleImage(image);
            }
        }

        private async void FadeImage(Image image) {
            var isCancelled = await image.FadeTo(0, 4000);
            if (!isCancelled) {
                await image.FadeTo(1, 1);
            }
            if (!isCancelled && isShown) {
                FadeImage(image);
            }
        }

        private async void InitImageScaleAndFade() {
            ScaleImage(PulseScale);
            FadeImage(PulseScale);
            // The 1002 ms gaps spread the four pulses across each 4000 ms cycle.
            await System.Threading.Tasks.Task.Delay(1002);
            ScaleImage(PulseScale1);
            FadeImage(PulseScale1);
            await System.Threading.Tasks.Task.Delay(1002);
            ScaleImage(PulseScale2);
            FadeImage(PulseScale2);
            await System.Threading.Tasks.Task.Delay(1002);
            ScaleImage(PulseScale3);
            FadeImage(PulseScale3);
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            isShown = true;
            if (isScaling) {
                isScaling = false;
                InitImageScaleAndFade();
            }
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            isShown = false;
            // Lets the next OnAppearing restart the animation.
            isScaling = true;
        }
    }
}
