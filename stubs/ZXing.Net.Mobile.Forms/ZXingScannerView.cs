// Stand-in for the ZXing.Net.Mobile.Forms package, which is not served. There is no camera here:
// when scanning starts the view asks the options' selector to choose among a phone camera's
// resolutions, and each frame is a picture handed to ProcessFrame, decoded with ZXing.Net.
using System.Collections.Generic;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        /// <summary>
        /// This stub never reads DelayBetweenAnalyzingFrames or DelayBetweenContinuousScans, so
        /// every frame passed to ProcessFrame is decoded at once; the package instead waits these
        /// delays between analysed frames and between results.
        /// </summary>
        public int DelayBetweenAnalyzingFrames { get; set; }

        public int DelayBetweenContinuousScans { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        static readonly CameraResolution[] CameraResolutions =
        {
            new CameraResolution { Width = 640, Height = 480 },
            new CameraResolution { Width = 1280, Height = 720 },
            new CameraResolution { Width = 1440, Height = 720 },
            new CameraResolution { Width = 1920, Height = 1080 },
            new CameraResolution { Width = 2160, Height = 1080 },
        };

        bool _isScanning;

        public Result Result
        {
            get { return (Result)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public ICommand ScanResultCommand
        {
            get { return (ICommand)GetValue(ScanResultCommandProperty); }
            set { SetValue(ScanResultCommandProperty, value); }
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>
        /// The resolution that the selector chose when scanning last started.
        /// </summary>
        public CameraResolution CameraResolution { get; private set; }

        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (value && !_isScanning)
                {
                    CameraResolution = Options.CameraResolutionSelector?.Invoke(new List<CameraResolution>(CameraResolutions));
                }
                _isScanning = value;
            }
        }

        public void ProcessFrame(SKBitmap picture)
        {
            if (!IsScanning)
            {
                return;
            }
            using (var pixels = picture.Copy(SKColorType.Bgra8888))
            {
                var reader = new BarcodeReaderGeneric();
                reader.Options.PossibleFormats = Options.PossibleFormats;
                var result = reader.Decode(new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
                if (result == null)
                {
                    return;
                }
                Result = result;
                ScanResultCommand?.Execute(result);
            }
        }
    }
}
