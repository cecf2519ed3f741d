/*
 * Base for UI data models; Load runs once in the controller's constructor.
 */
using UnityEngine;

namespace Bow.UI.Interface
{
    /// <summary>
    /// 数据模型基类
    /// </summary>
    public abstract class UIModel
    {
        internal virtual void Load() { }
        internal virtual void Release() { }
    }
}
