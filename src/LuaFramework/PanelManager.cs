/*
 * Creates UI panels by loading a named object from the object pool under the UI_Root transform,
 * attaching LuaBehaviour, and passing the result to an optional Lua callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using Bow.Util;

namespace LuaFramework
{
    /// <summary>
    /// 面板管理器，生成所有面板
    /// </summary>
    public class PanelManager : Manager {
        private Transform parent;
        /// <summary>
        /// Looks up UI_Root lazily and caches it; while it is not found this returns null and
        /// searches again on the next access.
        /// </summary>
        private Transform Parent {
            get {
                if (parent == null) {
                    GameObject go = GameObject.Find("UI_Root");
                    if (go != null) parent = go.transform;
                }
                return parent;
            }
        }

        /// <summary>
        /// 创建面板，请求资源管理器
        /// </summary>
        public void CreatePanel(string name, LuaTable luaTable = null, LuaFunction func = null) {
            AssetBundle bundle = null;
            StartCoroutine(StartCreatePanel(name, bundle, luaTable, func));
        }

        IEnumerator StartCreatePanel(string name, AssetBundle bundle, LuaTable luaTable = null, LuaFunction func = null) {
            GameObject go = ObjectPoolManager.Instance.LoadObjectByName(name, Parent, false);
            // LuaBehaviour is added only after the end of the frame, so the callback runs one
            // frame after the request.
            yield return new WaitForEndOfFrame();
            ObjectUtil.AddComponent<LuaBehaviour>(go);

            // The callback receives the Lua table first and the created object second.
            if (func != null) func.Call(luaTable, go);
        }


    }
}
