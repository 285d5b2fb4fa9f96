// Stands in for ZXing.Net.Mobile.Forms' ZXingScannerPage: the camera page. While it shows and scans,
// it reads the code that HostSettings.ScanResult names and hands it to OnScanResult; with none set it
// sees nothing and the user goes back.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var result = MobileBarcodeScanner.Read();
            if (result != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (IsScanning)
                        OnScanResult?.Invoke(result);
                });
            }
        }
    }
}
