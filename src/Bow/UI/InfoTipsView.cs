/*
 * Fills five tip labels from the language table and shows a mask behind the panel. Show clears
 * every label first and fills them only when the stored soldier type is Dragon, so any other type
 * leaves the panel empty. The type comes from UpdateInfo, which the controller calls before each
 * Show.
 */
using UnityEngine;
using Bow.UI.Interface;
using Bow.Util;
using Bow.Scene;
using LuaFramework;
using Bow.Data;
using Bow.Event;

namespace Bow.UI
{
    public class InfoTipsView : UIView
    {
        /// <summary>
        /// Starts at 0, so the Show run from Init during loading uses this value, not the model's.
        /// </summary>
        int m_soldierType = 0;
        #region Field

        [UIWidgetAttribute("Info1")]
        UILabel m_Info1;

        [UIWidgetAttribute("Info2")]
        UILabel m_Info2;
        
        [UIWidgetAttribute("Info3")]
        UILabel m_Info3;

        [UIWidgetAttribute("Info4")]
        UILabel m_Info4;

        [UIWidgetAttribute("Info5")]
        UILabel m_Info5;

        [UIWidgetAttribute("Close")]
        UIButton m_CloseBtn;
        #endregion

        #region 主体功能
        internal void Init()
        {
            UIEventListener.Get(m_CloseBtn.gameObject).onClick += OnCloseHandler;
            // Runs during the controller's Load, before UpdateInfo; the controller's later Show
            // refills the labels with the model's type.
            Show();
        }

        internal override void Show()
        {
            m_Info1.text = string.Empty;
            m_Info2.text = string.Empty;
            m_Info3.text = string.Empty;
            m_Info4.text = string.Empty;
            m_Info5.text = string.Empty;
            if (m_soldierType == (int)PublicData.Player.SoldierType.Dragon)
            {
                m_Info1.text = DataManager.Instance.GetLanguageByKey("Turret11");
                m_Info2.text = DataManager.Instance.GetLanguageByKey("Turret12");
                m_Info3.text = DataManager.Instance.GetLanguageByKey("Turret13");
                m_Info4.text = DataManager.Instance.GetLanguageByKey("Turret14");
                m_Info5.text = DataManager.Instance.GetLanguageByKey("Turret15");
            }
            SetMaskShow(true);
            base.Show();
        }

        public void UpdateInfo(InfoTipsModel model)
        {
            m_soldierType = model.SoldierType;
        }
        #endregion 

        #region 事件响应
        void OnCloseHandler(GameObject go)
        {
			Debug.Log ("___________________   " + (go.name));
            GUIManager.Instance.InfoTipsUI.Hide();
        }
        #endregion
    }
}
