// Stands in for ZXing.Net.Mobile's camera scanner (ZXing.Mobile.MobileBarcodeScanner): the phone's
// camera is not here, so a scan reads the code that HostSettings.ScanResult names (VELTEVEX_SCAN), or
// is cancelled (null) when none is set. Results are ZXing.Net's own (served).
using System.Threading.Tasks;
using StandIn;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(Android.App.Application app)
        {
            IsInitialized = true;
        }

        /// <summary>The code in front of the camera, or null when the user backs out with none.</summary>
        public Task<Result> Scan()
        {
            return Task.FromResult(Read());
        }

        internal static Result Read()
        {
            if (string.IsNullOrEmpty(HostSettings.ScanResult))
                return null;
            return new Result(HostSettings.ScanResult, null, null, BarcodeFormat.CODE_128);
        }
    }
}
