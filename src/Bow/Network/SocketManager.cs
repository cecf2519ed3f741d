using System;
using System.Threading;
using Bow.Data;
using LuaFramework;
using PublicData.SocketData;
using ServerLibrary;
using UnityEngine;

namespace Bow.Network
{
    /// <summary>
    /// Owns the game's connections: one client per server type, each registered with the sender
    /// (Out) and the receiver (Received). Connecting runs off the main thread and reports back on
    /// it as (code, ok): 9200 for the main server, 9300 for the fight server.
    /// </summary>
    public class SocketManager
    {
        /// <summary>
        /// Packet codes with a C# handler for the main, building and chat servers: none, all their
        /// packets go to Lua.
        /// </summary>
        private enum LuaPackageTypeEnum
        {
        }

        #region Field
        private static SocketManager m_instance;
        private GameSocketOut m_out = new GameSocketOut();
        private SocketReceived m_received = new SocketReceived();
        #endregion

        /// <summary>
        /// The one socket manager.
        /// </summary>
        public static SocketManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SocketManager();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Sends the game's packets.
        /// </summary>
        public GameSocketOut Out
        {
            get { return m_out; }
        }

        /// <summary>
        /// Receives every client's packets (and takes the fight packets Lua has decoded).
        /// </summary>
        public SocketReceived Received
        {
            get { return m_received; }
        }

        #region 主体功能
        /// <summary>
        /// Connects to the server of type at its address from the settings: the fight server at
        /// ConfigManager.FightIp/FightPort, the others at AppConst.SocketAddress/SocketPort.
        /// </summary>
        public void StartConnect(ClientType type, Action<int, bool> callback)
        {
            if (type == ClientType.Fight)
            {
                ConnectServerTask(type, ConfigManager.Instance.FightIp, ConfigManager.Instance.FightPort, callback);
            }
            else
            {
                ConnectServerTask(type, AppConst.SocketAddress, AppConst.SocketPort, callback);
            }
        }

        /// <summary>
        /// Connects the client of type to ip and port on a worker thread (closing its earlier
        /// connection), then calls callback(code, ok) on the main thread.
        /// </summary>
        public void ConnectServerTask(ClientType type, string ip, int port, Action<int, bool> callback)
        {
            Loom.Initialize();
            BaseClient client = GetClient(type);
            Thread thread = new Thread(() =>
            {
                bool ok = client.Connect(ip, port);
                Loom.QueueOnMainThread(() =>
                {
                    Debug.Log("Connect " + type + " server " + ip + ":" + port + (ok ? " succeeded" : " failed"));
                    if (callback != null)
                    {
                        callback(GetConnectCode(type), ok);
                    }
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Closes every connection.
        /// </summary>
        public void DisConnect()
        {
            foreach (BaseClient client in m_out.GetClientDic().Values)
            {
                client.Disconnect();
            }
        }

        /// <summary>
        /// Closes the fight connection.
        /// </summary>
        public void DisFightConnect()
        {
            BaseClient client;
            if (m_out.GetClientDic().TryGetValue(ClientType.Fight, out client))
            {
                client.Disconnect();
            }
        }
        #endregion

        /// <summary>
        /// The client of type (kept by Out), made and registered on first use.
        /// </summary>
        private BaseClient GetClient(ClientType type)
        {
            BaseClient client;
            if (!m_out.GetClientDic().TryGetValue(type, out client))
            {
                client = new BaseClient(m_received);
                m_out.AddClient(type, client);
                if (type == ClientType.Fight)
                {
                    m_received.AddAbstractList(client, typeof(FightPackageTypeEnum), type);
                }
                else
                {
                    m_received.AddAbstractList(client, typeof(LuaPackageTypeEnum), type);
                }
            }
            return client;
        }

        private static int GetConnectCode(ClientType type)
        {
            switch (type)
            {
                case ClientType.Main:
                    return 9200;
                case ClientType.Fight:
                    return 9300;
                case ClientType.Build:
                    return 9400;
                default:
                    return 9500;
            }
        }
    }
}
