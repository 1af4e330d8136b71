// Stand-in for ZXing.Net.Mobile (not served here) and the phone's camera: the camera's frames are image files that
// the user shows (Camera.Show), loaded in grey (the Y plane an Android camera hands over) by StbImageSharp and decoded
// by the real ZXing.Net. The open scanner's overlay is the screen in front; Back closes the scanner.
using Android.App;
using Android.Views;
using StbImageSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        internal static volatile MobileBarcodeScanner Open;

        TaskCompletionSource<Result> scan;
        Action<Result> handler;
        int delay;
        DateTime lastResult;
        bool torch;

        public bool UseCustomOverlay { get; set; }
        public View CustomOverlay { get; set; }

        public static void Initialize(Application app) { }

        public Task<Result> Scan()
        {
            scan = new TaskCompletionSource<Result>();
            Start();
            return scan.Task;
        }

        public void ScanContinuously(MobileBarcodeScanningOptions options, Action<Result> scanHandler)
        {
            handler = scanHandler;
            delay = options.DelayBetweenContinuousScans;
            Start();
        }

        void Start()
        {
            Open = this;
            Host.Show(CustomOverlay, () => Close(null));
        }

        void Close(Result result)
        {
            Host.Hide(CustomOverlay);
            Open = null;
            scan?.SetResult(result);
        }

        internal void Frame(string imageFile)
        {
            if ((DateTime.Now - lastResult).TotalMilliseconds < delay) return;
            var image = ImageResult.FromMemory(File.ReadAllBytes(imageFile), ColorComponents.Grey);
            var luminance = new PlanarYUVLuminanceSource(image.Data, image.Width, image.Height, 0, 0, image.Width, image.Height, false);
            var result = new BarcodeReaderGeneric().Decode(luminance);
            if (result == null) return;
            lastResult = DateTime.Now;
            if (scan != null) Close(result);
            else handler(result);
        }

        public void ToggleTorch()
        {
            // Only prints; the real scanner switches the camera's torch.
            if (Open == this) Console.WriteLine((torch = !torch) ? "Torch on" : "Torch off");
        }

        public void AutoFocus()
        {
            if (Open == this) Console.WriteLine("Auto focus");
        }
    }

    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenContinuousScans { get; set; }
    }

    // The phone's camera: the open scanner sees the picture in this file as one frame.
    public static class Camera
    {
        public static void Show(string imageFile) => MobileBarcodeScanner.Open?.Frame(imageFile);
    }

    public class Resource
    {
        public class Id
        {
            public static int contentFrame;
        }

        public class Layout
        {
            public static int zxingscanneractivitylayout;
            public static int zxingscannerfragmentlayout;
        }
    }
}
