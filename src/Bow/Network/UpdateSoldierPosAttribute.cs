/*
 * Handles a fight packet whose HandleFightPkgFromLua returns without reading the table, so these
 * packets move no soldier.
 */
using LuaInterface;

namespace Bow.Network
{
    /// <summary>
    /// 更新兵位置，让客户端的兵位置和服务器同步，目前屏蔽呢
    /// </summary>
    public class UpdateSoldierPosAttribute : PackageTypeAttribute
    {
        public UpdateSoldierPosAttribute()
        {

        }

        public override void HandleFightPkgFromLua (int secondCode,LuaTable luaTable)
        {
        }


    }
}
