using Bow.Data;
using Bow.Scene;
using Bow.UI.Interface;
using PublicData.SocketData;
using UnityEngine;

namespace Bow.UI
{
    /// <summary>
    /// The battle result screen: victory or defeat, the stars, cups, boxes and resources won, and
    /// a confirm button that leaves the battle for the main scene.
    /// </summary>
    public class ResultView : UIView
    {
        #region Field
        [UIWidgetAttribute("TitleTxt")]
        private UILabel m_titleLabel;

        [UIWidgetAttribute("StarTxt")]
        private UILabel m_starLabel;

        [UIWidgetAttribute("CupTxt")]
        private UILabel m_cupLabel;

        [UIWidgetAttribute("BoxTxt")]
        private UILabel m_boxLabel;

        [UIWidgetAttribute("ResourceTxt")]
        private UILabel m_resourceLabel;

        [UIWidgetAttribute("ConfirmBtn")]
        private UISprite m_confirmBtn;
        #endregion

        #region 主体功能
        internal void Init()
        {
            UIEventListener.Get(m_confirmBtn.gameObject).onClick += OnConfirmHandler;
        }

        /// <summary>
        /// Shows the model's result. Without a server result (local battle) the outcome is read
        /// from the castles: the enemy castle has fallen when the player won.
        /// </summary>
        internal void SetView(ResultModel model)
        {
            BattleResultSCData data = model.Data;
            bool isWin;
            if (data != null)
            {
                isWin = data.IsWin;
            }
            else
            {
                BattleCastleScript enemyCastle = ScenesManager.Instance.ScenesData.GetCastleScriptByTeam(-1, BattleCamp.Enemy);
                isWin = enemyCastle != null && enemyCastle.CurrentHp <= 0;
            }
            m_titleLabel.text = isWin ? "VICTORY" : "DEFEAT";
            m_starLabel.text = data == null ? "0" : data.StarCount.ToString();
            m_cupLabel.text = data == null ? "0" : data.CupCount.ToString();
            m_boxLabel.text = data == null ? "0" : data.BoxCount.ToString();
            m_resourceLabel.text = data == null ? string.Empty : string.Format("Iron {0}  Stone {1}  Wood {2}  Food {3}",
                data.IronCount, data.StoneCount, data.WoodCount, data.FoodCount);
            Debug.Log("Battle result: " + m_titleLabel.text + (data == null ? string.Empty : ", cups " + data.CupCount + ", stars " + data.StarCount));
        }
        #endregion

        #region 事件响应
        /// <summary>
        /// Closes the result and goes back to the main scene behind the cloud.
        /// </summary>
        void OnConfirmHandler(GameObject go)
        {
            GUIManager.Instance.ResultUI.Release();
            ScenesManager.Instance.TransforSceneByCloud(ScenesType.MainScene);
        }
        #endregion
    }
}
