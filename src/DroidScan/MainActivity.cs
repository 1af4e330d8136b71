/*
 * Drives a single-screen barcode scanner that can forward each decoded code to a receiver on the
 * local network. Connecting first waits for a UDP datagram on the shared port to learn the
 * receiver's address, then opens a WedgeClient to it over TCP. That client lives in a static
 * field, so it survives the activity being recreated. Single and continuous scans both pass
 * results to HandleScanResult, which sends the text only while the client's socket tests as
 * connected, and always shows it in a toast. Optional periodic autofocus, chosen by a checkbox,
 * runs beside scanning: a thread drives it for single scans and a timer for continuous scans.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace ObvoFen
{
    /// <summary>
    /// Listing keyboard-hidden and orientation changes here tells Android that the activity handles
    /// those changes itself instead of being restarted for them.
    /// </summary>
    [Activity(Label = "DroidScan4PC", Theme = "@android:style/Theme.Holo.Light",
         MainLauncher = true, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation )]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Serves both as the UDP port where discovery datagrams are awaited and as the TCP port
        /// the client connects to.
        /// </summary>
        private const int Port = 22633;

        /// <summary>
        /// Static so an existing connection outlives activity recreation; OnCreate reads it to
        /// choose the connect button's label.
        /// </summary>
        static WedgeClient client;
        /// <summary>
        /// Created only by continuous scanning. HandleScanResult restarts it after each result, and
        /// the elapsed handler sets it to null if autofocus throws.
        /// </summary>
        private System.Timers.Timer autoFocusTimer;

        /// <summary>
        /// Holds the scanner of the latest continuous scan so the timer callback and torch button
        /// can reach it; single scans use a local scanner instead.
        /// </summary>
        ZXing.Mobile.MobileBarcodeScanner scanner;

        //UI Elemnts
        CheckBox autoFocusCheckBox;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Main);
            this.Window.AddFlags(WindowManagerFlags.Fullscreen);
            
            // Initialises the scanning library with the application context before any scan button
            // can create a MobileBarcodeScanner.
            MobileBarcodeScanner.Initialize(Application);            

            Button connectButton = FindViewById<Button>(Resource.Id.ConnectButton);
            connectButton.Click += ConnectButton_Click;

            autoFocusCheckBox = FindViewById<CheckBox>(Resource.Id.AutoFocusCheckBox);

            // A recreated activity may find a client already in place; the button reads Disconnect
            // only if that client's socket still tests as connected.
            if (client != null)
            {
                if (client.isConnected)
                {
                    connectButton.Text = "Disconnect";
                }
                else
                {
                    connectButton.Text = "Connect to Server";
                }
            }
            else
            {
                connectButton.Text = "Connect to Server";
            }


            Button btnDownload = FindViewById<Button>(Resource.Id.DownloadButton);
            btnDownload.Click += DownloadButton_Click;

            Button btnPremium = FindViewById<Button>(Resource.Id.PremiumButton);
            btnPremium.Click += PremiumButton_Click;


            Button buttonScan = FindViewById<Button>(Resource.Id.buttonScan);
            buttonScan.Click += SingleScanButton_Click;


            Button buttonContinuous = FindViewById<Button>(Resource.Id.ContinuousScanButton);
            buttonContinuous.Click += ContinuousScanButton_Click;
        }

        #region Buttons

        private void DownloadButton_Click(object sender, EventArgs e)
        {         
            var uri = Android.Net.Uri.Parse("http://scanner-vendor.example/portfolio/android-barcode-scanner-for-pc/");
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        private void PremiumButton_Click(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.ZendaTec.DroidScan4PCPrem");
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }


#endregion


        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
        }

        #region Communication

        /// <summary>
        /// Toggles the connection. With an existing client it disconnects and clears it. Otherwise
        /// it disables the button, runs discovery and the TCP connect as background tasks, and
        /// re-enables the button at the end.
        /// </summary>
        private async void ConnectButton_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                if (client.isConnected)
                {
                    client.Disconnect();
                }

                // Cleared even if the socket had already dropped, so the next click takes the
                // discovery path.
                client = null;

                ((Button)sender).Text = "Connect to Server";

                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Disconnected", ToastLength.Short).Show();
                });
            }
            else
            {                
                ((Button)sender).Enabled = false;
                // Discovery can take several seconds, so it runs off the UI thread; an empty
                // string means no datagram matched.
                string ipAddress = await System.Threading.Tasks.Task.Run(() => GetServerIP());

                string toastText = "";

                if (ipAddress.Length > 0)
                {
                    toastText = "Server found at: " + ipAddress;
                }
                else
                {
                    toastText = "Server not found!";
                }

                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, toastText, ToastLength.Short).Show();
                });

                if (ipAddress.Length > 0)
                {
                    client = new WedgeClient(ipAddress, Port);
                    try
                    {
                        // A refused or unreachable endpoint raises SocketException, which drops
                        // the client so later scans only show toasts.
                        await System.Threading.Tasks.Task.Run(() => client.Connect());
                    }
                    catch (SocketException)
                    {
                        client = null;
                    }

                    if (client != null && client.isConnected)
                    {
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, "Connected to server", ToastLength.Short).Show();
                        });
                    }
                }
            }

            // The label changes to Disconnect only on success; a failed attempt leaves the Connect
            // text.
            if (client != null)
            {
                if (client.isConnected)
                {
                    ((Button)sender).Text = "Disconnect";
                }
            }
            ((Button)sender).Enabled = true;
        }
        #endregion

        /// <summary>
        /// Waits for a UDP datagram on Port whose lower-cased ASCII text equals a fixed token, and
        /// returns the sender's IPv4 address, or an empty string if none arrives in time.
        /// </summary>
        private string GetServerIP()
        {
            string result = "";

            //discover server
            using (Socket listen = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // The 10 ms timeout makes ReceiveFrom throw instead of blocking. Each of the 250
                // passes therefore sleeps 10 ms and waits up to 10 ms, giving roughly 2.5 to 5
                // seconds before giving up.
                listen.ReceiveTimeout = 10;

                var RecvEndpoint = new IPEndPoint(IPAddress.Any, Port);
                byte[] RecvBuffer = new byte[1024];

                // Binding to any local address on Port receives datagrams, including broadcasts,
                // sent to that port.
                listen.Bind(RecvEndpoint);                               

                // ReceiveFrom overwrites Remote with the sender's endpoint.
                EndPoint Remote = RecvEndpoint;

                for (int i = 0; i < 250; i++)
                {
                    System.Threading.Thread.Sleep(10);     
                    try
                    {
                        // Timeouts and other receive errors fall into the empty catch below, so
                        // the loop simply moves on to the next pass.
                        var recv = listen.ReceiveFrom(RecvBuffer, ref Remote);

                        if (Encoding.ASCII.GetString(RecvBuffer, 0, recv).ToLower() == @"barcodedaemon02639d71-0935-35e8-9d1b-9dd1a2a34627")
                        {
                            result = Remote.ToString().Split(':')[0];
                            break;
                        }
                    }
                    catch(Exception)
                    { }
                }

                listen.Close();
            }

            return result;
        }


        #region Scanning

        /// <summary>
        /// Starts a continuous scan. Each decoded code goes to HandleScanResult with at least 1500
        /// ms between scans, and a 4000 ms timer triggers autofocus when the checkbox is ticked at
        /// the moment it fires.
        /// </summary>
        private void ContinuousScanButton_Click(object sender, EventArgs e)
        {
            // Without a live connection this only warns; scanning goes ahead either way.
            if (client == null)
            {
                DisplayToast("Not Connected, just scanning!");
            }
            else if (!client.isConnected)
            {
                DisplayToast("Not Connected, just scanning!");
            }

            //setup the scanner
            scanner = new MobileBarcodeScanner();            
            scanner.UseCustomOverlay = true;

            // The inflated overlay replaces the library's default scanner UI; its flash button
            // toggles the torch on this scanner.
            var customView = LayoutInflater.FromContext(this).Inflate(Resource.Layout.ZxingOverlay, null);

            customView.FindViewById<Button>(Resource.Id.buttonZxingFlash).Click += (sndr, eventArgs) =>
            {
                scanner.ToggleTorch();                
            };

            //Apply the custom view to the scanner
            scanner.CustomOverlay = customView;

            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();
            options.DelayBetweenContinuousScans = 1500;

            autoFocusTimer = new System.Timers.Timer();
            autoFocusTimer.Interval = 4000;
            autoFocusTimer.Elapsed += AutoFocusTimer_Elapsed;
            
            autoFocusTimer.Start();
            
            scanner.ScanContinuously(options, HandleScanResult);
        }

        /// <summary>
        /// Runs on a System.Timers thread-pool thread. If reading the checkbox or AutoFocus throws,
        /// the timer is stopped and discarded, so it fires no more.
        /// </summary>
        private void AutoFocusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            try
            {
                if (autoFocusCheckBox.Checked)
                {
                    scanner.AutoFocus();
                }
            }
            catch (Exception)
            {
                autoFocusTimer.Stop();
                autoFocusTimer = null;
            }
            
        }
        
        /// <summary>
        /// Scans one code. The checkbox is read once at the start; if ticked, a background thread
        /// calls AutoFocus every 4 seconds until the awaited Scan returns, and then the result goes
        /// through HandleScanResult.
        /// </summary>
        private async void SingleScanButton_Click(object sender, EventArgs e)
        {
            if (client == null)
            {
                DisplayToast("Not Connected, just scanning!");
            }
            else if (!client.isConnected)
            {
                DisplayToast("Not Connected, just scanning!");
            }

            MobileBarcodeScanner scanner = new MobileBarcodeScanner();

            scanner.UseCustomOverlay = true;

            //Inflate our custom overlay from a resource layout
            var customView = LayoutInflater.FromContext(this).Inflate(Resource.Layout.ZxingOverlay, null);

            //Find the button from our resource layout and wire up the click event
            customView.FindViewById<Button>(Resource.Id.buttonZxingFlash).Click += (sndr, eventArgs) =>
            {
                scanner.ToggleTorch();
            };

            //Apply the custom view to the scanner
            scanner.CustomOverlay = customView;

            // Captured by the autofocus thread's loop; setting it to false after Scan returns ends
            // that loop within at most one 4-second sleep.
            bool scanning = true;

            if (autoFocusCheckBox.Checked)
            {
                System.Threading.Thread autoFocusThread = new System.Threading.Thread(() =>
                {

                    while (scanning)
                    {
                        scanner.AutoFocus();
                        System.Threading.Thread.Sleep(4000);
                    }

                });

                autoFocusThread.Start();
            }

            ZXing.Result result = await scanner.Scan();
            scanning = false;

            HandleScanResult(result);
        }

        /// <summary>
        /// Shared by both scan modes. Restarting the timer pushes the next autofocus a full 4000 ms
        /// past each result. A null result or empty text, such as from cancelling, is reported as
        /// cancelled and nothing is sent.
        /// </summary>
        private void HandleScanResult(ZXing.Result result)
        {
            if (autoFocusTimer != null)
            {
                autoFocusTimer.Stop();
                autoFocusTimer.Start();
            }

            string msg = "";

            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                if (client != null)
                {
                    if (client.isConnected)
                    {
                        // Sent as ASCII behind a two-byte length prefix; without a live connection
                        // the code is only shown.
                        client.SendMessage(result.Text);
                    }
                }

                msg = "Scanned: " + result.Text;
            }
            else
            {
                msg = "Scanning Canceled!";
            }

            DisplayToast(msg);
        }

        /// <summary>
        /// Wraps the toast in RunOnUiThread so that callers on any thread, such as the timer or
        /// scan callbacks, can show it.
        /// </summary>
        private void DisplayToast(string Message)
        {
            RunOnUiThread(() => Toast.MakeText(this, Message, ToastLength.Short).Show());
        }

        #endregion

    }
}
