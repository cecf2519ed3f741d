using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ServerLibrary
{
    /// <summary>
    /// A TCP server on the loopback address: accepts clients, keeps one BaseClient per accepted
    /// connection and hands their packets to its IRecvHandler.
    /// </summary>
    public class BaseServer
    {
        private IRecvHandler m_handler;
        private TcpListener m_listener;
        private List<BaseClient> m_clients = new List<BaseClient>();

        /// <summary>
        /// A server whose packets go to handler; start it with Start.
        /// </summary>
        public BaseServer(IRecvHandler handler)
        {
            m_handler = handler;
        }

        /// <summary>The port listened on (the chosen one when started with port 0).</summary>
        public int Port { get; private set; }

        /// <summary>The open client connections.</summary>
        public BaseClient[] Clients
        {
            get
            {
                lock (m_clients)
                {
                    return m_clients.ToArray();
                }
            }
        }

        /// <summary>
        /// Listens on the loopback address and port (0 picks a free one) and accepts clients on a
        /// background thread.
        /// </summary>
        public void Start(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            TcpListener listener = m_listener;
            Thread thread = new Thread(() => AcceptLoop(listener));
            thread.IsBackground = true;
            thread.Name = "BaseServer accept";
            thread.Start();
        }

        /// <summary>
        /// Sends a packet to one client connection.
        /// </summary>
        public void SendTCP(BaseClient conn, Packet pkg)
        {
            conn.SendTCP(pkg);
        }

        /// <summary>
        /// Stops listening and closes every client connection.
        /// </summary>
        public void Stop()
        {
            if (m_listener != null)
            {
                m_listener.Stop();
                m_listener = null;
            }
            foreach (BaseClient client in Clients)
            {
                client.Disconnect();
            }
        }

        internal void RemoveClient(BaseClient client)
        {
            lock (m_clients)
            {
                m_clients.Remove(client);
            }
        }

        private void AcceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    socket.NoDelay = true;
                    BaseClient client = new BaseClient(socket, m_handler, this);
                    lock (m_clients)
                    {
                        m_clients.Add(client);
                    }
                    client.StartReceive(socket);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Stop closed the listener.
            }
        }
    }
}
