/*
 * Sends client requests to the game servers by two routes. The typed Send methods for fight
 * actions pass a package type code, a sub-code and the request's Lua parameters to the Lua
 * function SendFightServerPkg. SendSocketPkg takes a server id, codes and a Lua byte buffer,
 * builds a Packet for the matching server type and sends it over TCP on the client registered with
 * AddClient. Every packet is stamped with the account id and login tick from ConfigManager. A
 * server type must be registered before anything is sent to it, because the lookups use the
 * dictionary indexer.
 */
using LuaFramework;
using LuaInterface;
using PublicData.SocketData;
using PublicData.SocketData.CtoS;
using PublicData.SocketData.CtoS.Game;
using PublicLibrary.EnumList;
using ServerLibrary;
using System.Collections.Generic;
using Bow.Data;
using Bow.LuaToCS;
using Bow.Scene;

namespace Bow.Network
{
    /// <summary>
    /// 游戏客户端发送消息
    /// </summary>
    public class GameSocketOut
    {
        /// <summary>
        /// One client per server type; the private senders index this directly, so an unregistered
        /// type throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ClientType, BaseClient> m_clientDic;

        public GameSocketOut()
        {
            m_clientDic = new Dictionary<ClientType, BaseClient>();
        }

        internal Dictionary<ClientType, BaseClient> GetClientDic()
        {
            return m_clientDic;
        }

        internal void AddClient(ClientType type, BaseClient client)
        {
            // Registering the same type again replaces the earlier client instead of throwing.
            if (m_clientDic.ContainsKey(type))
            {
                m_clientDic[type] = client;
            }
            else
            {
                m_clientDic.Add(type, client);
            }
        }

        /// <summary>
        /// 发送拾取士兵请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendPickUpPkg(PickUpData data)
        {
            // The cloud closure plays even when the request is diverted to reconnection below.
            ScenesManager.Instance.PlayCloud(CloudTag.Closure);
            // While reconnecting, the pickup is not sent; a reconnect request with FightingFlag
            // false goes out instead and the method returns.
            if (ConfigManager.Instance.ReconnectFlag)
            {
                ReconnectFightCSData reData = new ReconnectFightCSData();
                reData.FightingFlag = false;
                SendReconnectPkg(reData);
                return;
            }

            // A sub-code of -1 is the value SendFightPkg treats as having no sub-code byte.
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.FightInfo, -1, data.GetLuaParams() });
        }

        /// <summary>
        /// 发送重连请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendReconnectPkg(ReconnectFightCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.ReconnectInfo, data.GetLuaParams() });
        }

        /// <summary>
        /// 发送拾取士兵取消请求 -- C#
        /// </summary>
        internal void SendPickUpCancelPkg()
        {
            // No parameter table is passed, only the package type and the -1 sub-code.
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.PickUpCancel, -1 });
        }

        /// <summary>
        /// 花钱兵 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendCostGoldSoldier(CostGoldSoldierCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.CostGoldSoldier, data.GetLuaParams() });
        }
        /// <summary>
        /// 发送创建士兵请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendCreateSoldier(CreateSoldierCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.CreateSoldier, data.GetLuaParams() });
        }


        /// <summary>
        /// 发送释放技能请求 -- C#
        /// </summary>
        /// <param name="data"></param>

        internal void SendPlaySkill(UseMagicCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.UseMagic, data.GetLuaParams() });
        }

        /// <summary>
        /// 发送创建护卫请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendCreateGuard(CreateGuardCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.CreateGuard, data.GetLuaParams() });
        }

        /// <summary>
        /// 升级护卫请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendUpGuard(UpGuardCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.UpGuard, data.GetLuaParams() });
        }

        /// <summary>
        /// 拆除护卫请求 -- C#
        /// </summary>
        /// <param name="data"></param>
        internal void SendRemoveGuard(DelGuardCSData data)
        {
            LuaToCSFunction.CallToLuaFunction("SendFightServerPkg", new object[] { (short)FightPackageTypeEnum.Fight, (short)FightTwoPackageTypeEnum.RemoveGuard, data.GetLuaParams() });
        }


        /// <summary>
        /// Example: a serverID matching ClientType.Fight goes to SendFightPkg, while a value
        /// matching none of the listed cases sends nothing.
        /// </summary>
        public void SendSocketPkg(int serverID, int firstCode, int secondCode, LuaByteBuffer buffer)
        {
            ClientType type = (ClientType)serverID;
            switch (type)
            {
                case ClientType.Main:
                    SendMainPkg(secondCode, buffer);
                    break;
                case ClientType.Build:
                    SendBuildingPkg(firstCode, secondCode, buffer);
                    break;
                case ClientType.Fight:
                    SendFightPkg(firstCode, secondCode, buffer);
                    break;
                case ClientType.Chat:
                    SendChatPkg(firstCode, buffer);
                    break;
            }
        }

        private void SendFightPkg(int firstCode, int secondCode, LuaByteBuffer buffer)
        {
            // Packet layout: a short code, then an optional sub-code byte, then the buffer's
            // bytes.
            Packet request = new Packet((short)firstCode);
            if (secondCode != -1)
            {
                request.WriteByte((byte)secondCode);
            }
            if (buffer != null)
            {
                request.Write(buffer.buffer);
            }
            // The account id and login tick are set on every packet after the body is written.
            request.ClientID = ConfigManager.Instance.AccountID;
            request.Parameter2 = ConfigManager.Instance.LoginTick;
            m_clientDic[ClientType.Fight].SendTCP(request);
        }

        private void SendMainPkg(int code, LuaByteBuffer buffer)
        {
            // Main packets use secondCode as the packet code; the firstCode given to SendSocketPkg
            // is not passed here.
            Packet request = new Packet((short)code);
            if (buffer != null)
            {
                request.Write(buffer.buffer);
            }
            request.ClientID = ConfigManager.Instance.AccountID;
            request.Parameter2 = ConfigManager.Instance.LoginTick;
            m_clientDic[ClientType.Main].SendTCP(request);
        }

        private void SendBuildingPkg(int firstCode, int secondCode, LuaByteBuffer buffer)
        {
            Packet request = new Packet((short)firstCode);
            // The sub-code byte is always written here; a secondCode of -1 would become 255
            // through the unchecked byte cast.
            request.WriteByte((byte)secondCode);
            if (buffer != null)
            {
                request.Write(buffer.buffer);
            }
            request.ClientID = ConfigManager.Instance.AccountID;
            request.Parameter2 = ConfigManager.Instance.LoginTick;
            m_clientDic[ClientType.Build].SendTCP(request);
        }

        private void SendChatPkg(int firstCode, LuaByteBuffer buffer)
        {
            // Chat packets carry only the first code, with no sub-code byte.
            Packet request = new Packet((short)firstCode);
            if (buffer != null)
            {
                request.Write(buffer.buffer);
            }
            request.ClientID = ConfigManager.Instance.AccountID;
            request.Parameter2 = ConfigManager.Instance.LoginTick;
            m_clientDic[ClientType.Chat].SendTCP(request);
        }
    }
}
