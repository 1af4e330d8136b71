/*
 * Holds a TCP connection to the receiver and sends each message as a two-byte big-endian length
 * followed by its bytes. Connect must run before isConnected, SendMessage or Disconnect, because
 * the socket is created only there. Disconnect shuts down the socket and drops it. Liveness is
 * probed with Poll: a socket that is readable but has no bytes waiting counts as closed by the
 * peer.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;

namespace ObvoFen
{
    internal static class SocketExtensions
    {
        public static bool IsConnected(this Socket socket)
        {
            try
            {
                // Poll with a 1 µs wait reports readable when data is waiting or the connection
                // has closed; readable with zero Available bytes is treated as closed, and a
                // SocketException counts as disconnected.
                return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException) { return false; }
        }
    }


    class WedgeClient
    {
        #region MemberVariables
        private Socket ServerSocket;
        private int Port;
        private string ServerIP;
        /// <summary>
        /// Records what Connect and Disconnect last did and decides whether Connect opens a socket,
        /// whereas the isConnected property below probes the live socket each time.
        /// </summary>
        public bool IsConnected;

        public bool isConnected
        {
            get { return ServerSocket.IsConnected(); }
        }

        #endregion

        #region Constructor
        public WedgeClient(string _ipAddress, Int32 _port)
        {
            this.Port = _port;
            this.ServerIP = _ipAddress;
        }
        #endregion

        #region Methods

        public bool Connect()
        {
            if (!IsConnected)
            {
                var endPoint = new IPEndPoint(IPAddress.Parse(ServerIP), Port);
                
                ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                ServerSocket.Connect(endPoint);
                
                if (ServerSocket.IsConnected())
                {
                    this.IsConnected = true;
                    return true;
                }
                else
                {
                    ServerSocket.DisconnectAsync(new SocketAsyncEventArgs());
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        public void Disconnect()
        {
            ServerSocket.Disconnect(false);
            ServerSocket = null;
            GC.Collect();
            this.IsConnected = false;
        }


        internal void SendMessage(string Message)
        {            
            this.SendMessage(Encoding.ASCII.GetBytes(Message));
        }

        internal void SendMessage(byte[] MessageBytes)
        {
            byte[] ByteLength = new byte[] {0,0 };

            // Big-endian 16-bit length: a 300-byte message gives 1 and 44. Only two bytes are
            // kept, so lengths of 65536 or more wrap.
            ByteLength[0] = (byte)(MessageBytes.Length / 256);
            ByteLength[1] = (byte)(MessageBytes.Length % 256);

            byte[] BytesToSend = ByteLength.Concat(MessageBytes).ToArray();

            ServerSocket.Send(BytesToSend);            
        }

        #endregion

     
    }
}
