/*
 * Receives packets from registered server clients and passes them to Lua on the main thread.
 * AddAbstractList registers each client with its server type and a lookup of package handlers
 * built from an enum type; packets from unregistered clients are ignored. HandleFightPkgFromLua
 * works in the other direction, handing a Lua table to the fight client's handler for a first
 * code.
 */
using LuaFramework;
using LuaInterface;
using PublicLibrary.EnumList;
using ServerLibrary;
using System;
using System.Collections.Generic;

namespace Bow.Network
{
    public class SocketReceived : IRecvHandler
    {
        private Dictionary<BaseClient, AbstractEnumList> m_pkgListDic;
        private Dictionary<BaseClient, ClientType> m_clientTypeDic;

        public SocketReceived()
        {
            m_pkgListDic = new Dictionary<BaseClient, AbstractEnumList>();
            m_clientTypeDic = new Dictionary<BaseClient, ClientType>();
        }

        internal void AddAbstractList(BaseClient client, Type enumType, ClientType serverID)
        {
            // Dictionary.Add throws ArgumentException if the same client is registered twice.
            m_pkgListDic.Add(client, new AbstractEnumList(enumType, typeof(PackageTypeAttribute)));
            m_clientTypeDic.Add(client, serverID);
        }

        public void OnRecvPacket(Packet pkg, BaseClient client, BaseServer server)
        {
            if (m_pkgListDic.ContainsKey(client))
            {
                // Reading the packet and calling Lua happen later, on the main thread, inside the
                // queued action.
                Loom.QueueOnMainThread(() =>
                {
                    byte thirdCode = 0;
                    switch (m_clientTypeDic[client])
                    {
                        case ClientType.Build:
                            thirdCode = pkg.ReadByte();
                            break;
                        case ClientType.Fight:
                            // Build packets always carry a sub-code byte, fight packets only when
                            // the code is 3, and everything else passes 0.
                            if (pkg.Code == 3)
                            {
                                thirdCode = pkg.ReadByte();
                            }
                            break;
                    }

                    // Reads the bytes left after the codes and hands them to Lua as a byte buffer.
                    byte[] data = pkg.ReadBytes();
                    LuaFramework.Util.CallMethod("SocketReceive", "OnRecvPacket", m_clientTypeDic[client].GetHashCode(), pkg.Code, thirdCode, new LuaByteBuffer(data));
                });
            }
        }

        public void HandleFightPkgFromLua(int firstCode, int secondCode, LuaTable luaTable)
        {
            foreach (KeyValuePair<BaseClient, ClientType> pair in m_clientTypeDic)
            {
                // Uses the first fight client found, then stops.
                if (pair.Value == ClientType.Fight)
                {
                    PackageTypeAttribute handler = m_pkgListDic[pair.Key].GetAttribute(firstCode) as PackageTypeAttribute;
                    handler.HandleFightPkgFromLua(secondCode, luaTable);
                    break;
                }
            }
        }
    }
}
