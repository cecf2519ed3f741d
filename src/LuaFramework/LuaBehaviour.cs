using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Marks a panel made by PanelManager.CreatePanel as driven from Lua; the Lua function given
    /// there receives the panel object.
    /// </summary>
    public class LuaBehaviour : MonoBehaviour
    {
    }
}
