// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView: the camera is the console's 'scan' command, which hands
// the view the text of a QR code; while analyzing, the view sets Result and runs ScanResultCommand.
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View, IScannable
    {
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        public bool IsScanningNow => IsScanning && IsAnalyzing;

        public void Scan(string text)
        {
            if (!IsScanningNow)
            {
                return;
            }
            // Every text handed in is reported as a QR_CODE with no raw bytes or result points,
            // unlike the library, where the format and points come from the barcode decoded from
            // the camera image.
            var result = new Result(text, null, null, BarcodeFormat.QR_CODE);
            Result = result;
            if (ScanResultCommand?.CanExecute(result) == true)
            {
                ScanResultCommand.Execute(result);
            }
        }
    }
}
