/*
 * Second-level dispatcher for fight packets: the secondCode picks a PackageTypeAttribute through
 * FightTwoPackageTypeEnum, and the Lua table is forwarded to that handler.
 */
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using LuaFramework;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;
using UnityEngine;
using Type = System.Type;
using PublicData.SocketData.StoC;
using PublicLibrary.EnumList;

namespace Bow.Network
{
    /// <summary>
    /// 战斗处理
    /// </summary>
    public class FightAttribute : PackageTypeAttribute
    {
        public FightAttribute()
        { }

        /// <summary>
        /// Shared by all instances and built when the class is first used.
        /// </summary>
        private static AbstractEnumList m_list =  new AbstractEnumList(typeof(FightTwoPackageTypeEnum), typeof(PackageTypeAttribute));

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            // The secondCode must resolve to a PackageTypeAttribute; otherwise the as-cast yields
            // null and the next call throws.
            PackageTypeAttribute pkgTypeAttribute = m_list.GetAttribute(secondCode) as PackageTypeAttribute;
            pkgTypeAttribute.HandleFightPkgFromLua(secondCode,luaTable);
        }
    }
}
