/*
 * Drives the app as the phone would: each test launches MainActivity through Host, taps views by
 * id name, feeds QR pictures to the open scanner through Camera.Show, and checks the lines printed
 * to the console. Each Launch puts a new screen in front, so taps reach the newest activity, while
 * the connection it shows is shared between launches.
 */
using System.Net.Sockets;
using System.Text;
using Android.App;
using Android.Widget;
using ObvoFen;
using Xunit;
using ZXing;
using ZXing.Common;
using Camera = ZXing.Mobile.Camera;

// The app as the phone runs it: launched by the host, tapped, shown frames; toasts, intents and what the PC server
// stand-in receives are read from the console. One class, so the tests (one port, one static client) run in turn.
public class MainActivityTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test reads only what was written after its
    /// own constructor redirected the console.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public MainActivityTests() => Console.SetOut(output);

    // Leaves the app disconnected for the next test.
    public void Dispose()
    {
        if (ConnectText(Launch()) == "Disconnect")
            Host.Tap("ConnectButton");
    }

    static Activity Launch() => Host.Launch(typeof(MainActivity).Assembly);

    static string ConnectText(Activity app) => app.FindViewById<Button>(Resource.Id.ConnectButton).Text;

    // Taps Connect and waits until its work, done off the UI thread, ends.
    static void TapConnect(Activity app)
    {
        Host.Tap("ConnectButton");
        // Polls while the button is disabled, up to 100 times 100 ms, about 10 s. If the button is
        // enabled again by the first check, it returns at once.
        for (int i = 0; i < 100 && !app.FindViewById<Button>(Resource.Id.ConnectButton).Enabled; i++)
            Thread.Sleep(100);
    }

    string[] Lines
    {
        get { lock (Console.Out) return output.ToString().Split(Environment.NewLine); }
    }

    void WaitFor(string line)
    {
        for (int i = 0; i < 100 && !Lines.Contains(line); i++)
            Thread.Sleep(100);
        Assert.Contains(line, Lines);
    }

    // A camera frame: the code as a QR code, saved as a grey TGA picture (StbImageSharp reads no PGM).
    static string Frame(string text)
    {
        var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300 } };
        var image = writer.Write(text);
        var file = Path.GetTempFileName();
        using var tga = new BinaryWriter(File.Create(file));
        // The TGA header uses image type 3, which is uncompressed greyscale, with no colour map.
        // Width and height follow as little-endian shorts, then 8 bits per pixel and descriptor
        // 0x20, which puts the first row at the top.
        tga.Write(new byte[] { 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
        tga.Write((short)image.Width);
        tga.Write((short)image.Height);
        tga.Write(new byte[] { 8, 0x20 });
        // Each pixel of the written code takes four bytes. Keeping every fourth byte gives one
        // channel, which for a black-and-white code is its grey level.
        tga.Write(image.Pixels.Where((_, i) => i % 4 == 0).ToArray());
        return file;
    }

    [Fact]
    public void StartOffersToConnect()
    {
        Assert.Equal("Connect to Server", ConnectText(Launch()));
    }

    [Theory]
    [InlineData("DownloadButton", "http://scanner-vendor.example/portfolio/android-barcode-scanner-for-pc/")]
    [InlineData("PremiumButton", "https://play.google.com/store/apps/details?id=com.ZendaTec.DroidScan4PCPrem")]
    public void LinkButtonsOpenTheirPages(string button, string url)
    {
        Launch();
        Host.Tap(button);
        Assert.Contains("Intent: android.intent.action.VIEW " + url, Lines);
    }

    [Fact]
    public void ConnectFindsTheServerAndDisconnectLetsItGo()
    {
        using var server = new PCServer();
        var app = Launch();
        TapConnect(app);
        Assert.Contains("Toast: Server found at: 127.0.0.1", Lines);
        Assert.Contains("Toast: Connected to server", Lines);
        Assert.Equal("Disconnect", ConnectText(app));
        WaitFor("Phone connected");

        // A fresh activity still shows Disconnect, because the connection outlives the activity
        // that opened it.
        var again = Launch();
        Assert.Equal("Disconnect", ConnectText(again));
        Host.Tap("ConnectButton");
        Assert.Contains("Toast: Disconnected", Lines);
        Assert.Equal("Connect to Server", ConnectText(again));
        WaitFor("Phone disconnected");
    }

    [Fact]
    public void ConnectWithoutServerFindsNone()
    {
        var app = Launch();
        Host.Tap("ConnectButton");
        // The second tap comes while the first search runs, and Host.Tap ignores a disabled
        // button. The toast is not there yet because the search has not ended.
        Host.Tap("ConnectButton");
        Assert.DoesNotContain("Toast: Server not found!", Lines);
        WaitFor("Toast: Server not found!");
        Assert.Equal("Connect to Server", ConnectText(app));
    }

    [Fact]
    public void ConnectRefusedLeavesTheAppDisconnected()
    {
        var udp = new UdpClient();
        var beacon = Encoding.ASCII.GetBytes("BarcodeDaemon02639d71-0935-35e8-9d1b-9dd1a2a34627");
        // Only the beacon is sent and nothing listens on TCP, so the app finds the address but its
        // connection is refused.
        using var timer = new Timer(_ => udp.Send(beacon, beacon.Length, "127.0.0.1", 22633), null, 0, 100);
        var app = Launch();
        TapConnect(app);
        Assert.Contains("Toast: Server found at: 127.0.0.1", Lines);
        Assert.Equal("Connect to Server", ConnectText(app));
        TapConnect(app);
        Assert.DoesNotContain("Toast: Disconnected", Lines);
    }

    [Fact]
    public void SingleScanSendsTheWholeCode()
    {
        using var server = new PCServer();
        TapConnect(Launch());
        // The code is 60 pieces of 7 characters, 420 in all, so its 2-byte length is 1*256 + 164
        // and the high byte is used.
        var code = string.Concat(Enumerable.Range(100, 60).Select(i => $"CODE{i}"));
        Host.Tap("buttonScan");
        Host.Tap("buttonZxingFlash");
        Assert.Contains("Torch on", Lines);
        Camera.Show(Frame(code));
        Assert.Contains("Toast: Scanned: " + code, Lines);
        WaitFor(code);
    }

    [Fact]
    public void SingleScanWithoutServerCanBeCanceled()
    {
        Launch();
        Host.Tap("buttonScan");
        Assert.Contains("Toast: Not Connected, just scanning!", Lines);
        Host.Back();
        Assert.Contains("Toast: Scanning Canceled!", Lines);
    }

    [Fact]
    public void ContinuousScanSendsEachCodeUntilBack()
    {
        using var server = new PCServer();
        TapConnect(Launch());
        Host.Tap("ContinuousScanButton");
        Camera.Show(Frame("FIRST-1"));
        // Waits so the second frame does not fall within the delay the scanner keeps after its
        // last result, which would drop it.
        Thread.Sleep(1600);
        Camera.Show(Frame("SECOND-2"));
        Host.Back();
        // Back closed the scanner, so this frame finds no open scanner and is ignored.
        Camera.Show(Frame("THIRD-3"));
        WaitFor("SECOND-2");
        Assert.InRange(Array.IndexOf(Lines, "FIRST-1"), 0, Array.IndexOf(Lines, "SECOND-2"));
        Assert.DoesNotContain("Toast: Scanned: THIRD-3", Lines);
    }
}
