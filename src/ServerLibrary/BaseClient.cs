using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ServerLibrary
{
    /// <summary>
    /// One TCP connection that sends and receives packets: a client's connection to a server, or
    /// on a server the connection of one client. A receive thread hands every packet to the
    /// IRecvHandler.
    /// </summary>
    public class BaseClient
    {
        private IRecvHandler m_handler;
        private BaseServer m_server;
        private Socket m_socket;
        private object m_lock = new object();

        /// <summary>
        /// A client whose packets go to handler; connect it with Connect.
        /// </summary>
        public BaseClient(IRecvHandler handler)
        {
            m_handler = handler;
        }

        /// <summary>
        /// A server's connection to one accepted client; the server starts its receiving.
        /// </summary>
        internal BaseClient(Socket socket, IRecvHandler handler, BaseServer server)
        {
            m_handler = handler;
            m_server = server;
            m_socket = socket;
        }

        /// <summary>True while the connection is open.</summary>
        public bool IsConnected
        {
            get { return m_socket != null; }
        }

        /// <summary>
        /// Connects to ip (an address or host name) and port, closing any earlier connection
        /// first, and starts receiving. Returns false when the connection cannot be made.
        /// </summary>
        public bool Connect(string ip, int port)
        {
            Disconnect();
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.Connect(ip, port);
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                tcp.Close();
                return false;
            }
            tcp.NoDelay = true;
            lock (m_lock)
            {
                m_socket = tcp.Client;
            }
            StartReceive(tcp.Client);
            return true;
        }

        /// <summary>
        /// Sends a packet; does nothing when not connected. A failed send closes the connection
        /// through the receive thread.
        /// </summary>
        public void SendTCP(Packet pkg)
        {
            Socket socket = m_socket;
            if (socket == null)
            {
                return;
            }
            byte[] frame = pkg.ToFrame();
            try
            {
                lock (m_lock)
                {
                    socket.Send(frame);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                socket.Close();
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Disconnect()
        {
            Socket socket;
            lock (m_lock)
            {
                socket = m_socket;
                m_socket = null;
            }
            if (socket != null)
            {
                socket.Close();
            }
        }

        internal void StartReceive(Socket socket)
        {
            Thread thread = new Thread(() => ReceiveLoop(socket));
            thread.IsBackground = true;
            thread.Name = "BaseClient receive";
            thread.Start();
        }

        /// <summary>
        /// Reads frames until the socket closes, then forgets the connection.
        /// </summary>
        private void ReceiveLoop(Socket socket)
        {
            byte[] lengthBytes = new byte[4];
            try
            {
                using (NetworkStream stream = new NetworkStream(socket, false))
                {
                    while (true)
                    {
                        stream.ReadExactly(lengthBytes);
                        byte[] body = new byte[BinaryPrimitives.ReadInt32LittleEndian(lengthBytes)];
                        stream.ReadExactly(body);
                        m_handler.OnRecvPacket(Packet.FromFrame(body), this, m_server);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }

            lock (m_lock)
            {
                if (m_socket == socket)
                {
                    m_socket = null;
                }
            }
            socket.Close();
            if (m_server != null)
            {
                m_server.RemoveClient(this);
            }
        }
    }
}
