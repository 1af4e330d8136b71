// Stand-in for the DroidScan4PC PC server, another program that is not in this repository. It announces itself by a
// UDP beacon to 127.0.0.1:22633 every 500 ms, takes phones by TCP on 127.0.0.1:22633, and prints each code that a
// phone sends (2-byte big-endian length, then ASCII) on its own line, where the real server types it as keystrokes.
using System.Net;
using System.Net.Sockets;
using System.Text;

public sealed class PCServer : IDisposable
{
    const int Port = 22633;
    static readonly byte[] Beacon = Encoding.ASCII.GetBytes("BarcodeDaemon02639d71-0935-35e8-9d1b-9dd1a2a34627");

    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
    readonly UdpClient udp = new UdpClient();
    readonly Timer beacon;

    public static void Main()
    {
        using var server = new PCServer();
        Console.WriteLine($"PC server on 127.0.0.1:{Port}; Ctrl+C stops it");
        Thread.Sleep(Timeout.Infinite);
    }

    public PCServer()
    {
        listener.Start();
        beacon = new Timer(_ => udp.Send(Beacon, Beacon.Length, "127.0.0.1", Port), null, 0, 500);
        Task.Run(async () =>
        {
            while (true)
                Serve(await listener.AcceptTcpClientAsync());
        });
    }

    static async void Serve(TcpClient phone)
    {
        Console.WriteLine("Phone connected");
        var stream = phone.GetStream();
        var length = new byte[2];
        try
        {
            while (true)
            {
                await stream.ReadExactlyAsync(length);
                var code = new byte[length[0] * 256 + length[1]];
                await stream.ReadExactlyAsync(code);
                Console.WriteLine(Encoding.ASCII.GetString(code));
            }
        }
        catch (IOException)
        {
            // the phone closed or reset the connection
        }
        phone.Dispose();
        Console.WriteLine("Phone disconnected");
    }

    // Stops the beacon and takes no more phones.
    public void Dispose()
    {
        beacon.Dispose();
        listener.Stop();
    }
}
