/*
 * Base for views: Load takes the prefab from the object pool under a root, binds fields marked
 * with UIWidgetAttribute to matching child objects by reflection, and adds a mask object as a
 * child of the loaded UI. Show and Hide toggle the UI's active state, and Release destroys it and
 * frees unused assets.
 */
using System;
using UnityEngine;
using System.Reflection;
using Bow.Util;

namespace Bow.UI.Interface
{
    public abstract class UIView
    {
        protected IUIController uiControl;
        protected string prefabName;
        protected GameObject ui;
        protected GameObject m_mask;
        public GameObject UI { get { return ui; } }

        #region
        /// <summary>
        /// ui prefab加载 从对象池中获取UI资源信息
        /// </summary>
        /// <param name="prefabName">prefab name</param>
        /// <param name="root">存放ui的父级transform</param>
        /// <param name="control">ui controller</param>
        internal virtual void Load(string prefabName, Transform root, IUIController control)
        {
            uiControl = control;
            // Reloading destroys the instance already held before taking a new one.
            if (ui != null)
            {
                GameObject.Destroy(ui);
            }
            ui = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(prefabName, root, false);
            this.prefabName = prefabName;
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localScale = Vector3.one;

            LoadUIWidget();
            // Called after the prefab is in place because the mask is parented to it.
            CreatMask();
        }

        protected virtual void CreatMask()
        {
            // Loaded only when the field is empty; otherwise the existing mask is only
            // repositioned.
            if (m_mask == null)
            {
                m_mask = LuaFramework.ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.GameMask,ui.transform,false);
            }
            m_mask.transform.localPosition = Vector3.zero;
            m_mask.transform.localScale = Vector3.one;
        }

        internal virtual void Release()
        {
            ui.transform.parent = null;
            GameObject.DestroyImmediate(ui);
            // Unloading unused assets and forcing a garbage collection follow the immediate
            // destroy so the freed prefab's memory is reclaimed right away.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        internal virtual void Show()
        {
            ui.SetActive(true);
        }

        internal virtual void Hide()
        {
            ui.SetActive(false);
        }
        #endregion

        protected void SetMaskShow(bool show)
        {
            if (m_mask != null)
            {
                m_mask.SetActive(show);
            }
        }

        /// <summary>
        /// 设置层级，用于层级UI存放ui层级设置
        /// </summary>
        /// <param name="nDepthIndex"></param>
        internal virtual void SetDepth(int nDepthIndex)
        {
            // Views without a UIPanel on the root keep their depth unchanged.
            if (ui.GetComponent<UIPanel>() != null)
            {
                ui.GetComponent<UIPanel>().depth = nDepthIndex;
            }
        }

        #region
        protected void LoadUIWidget()
        {
            RefectionHelper.MemberProcessor<UIWidgetAttribute> worker = (m, attr) =>
            {
                FieldInfo field = m as FieldInfo;
                // A missing child leaves the field untouched, so it keeps its previous value.
                object widget = LuaFramework.ObjectPoolManager.Instance.GetChildByName(ui, attr.WidgetName);
                if (widget == null)
                {
                    return;
                }
                // When the lookup returns a GameObject but the field is a component type, the
                // component is fetched instead; for example, the UILabel field tagged "Info1"
                // receives the UILabel on child Info1.
                if (field.FieldType.Equals(widget.GetType()) == false)
                {
                    GameObject widgetObject = widget as GameObject;                
                    widget = widgetObject.GetComponent(field.FieldType);
                }
                field.SetValue(this, widget);
            };
            RefectionHelper.ProcessInstanceFieldWithCustomAttribute<UIWidgetAttribute>(this, worker);
        }




        [AttributeUsage(AttributeTargets.Field)]
        protected class UIWidgetAttribute : Attribute
        {
            public readonly string WidgetName;

            public UIWidgetAttribute(string widgetName)
            {
                WidgetName = widgetName;
            }
        }
        #endregion
    }
}
