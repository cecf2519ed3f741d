/*
 * Abstract attribute base; each subclass handles one kind of fight packet from its secondCode and
 * Lua table.
 */
using System;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;

namespace Bow.Network
{
    public abstract class PackageTypeAttribute : Attribute
    {
        protected PackageTypeAttribute()
        { }

        public abstract void HandleFightPkgFromLua(int secondCode, LuaTable luaTable);
    }
}
