using Bow.Network;
using Bow.UI.Interface;
using Bow.Util;
using PublicData;
using PublicData.SocketData.CtoS;
using ServerLibrary;
using UnityEngine;

namespace Bow.UI.Pickup
{
    /// <summary>
    /// The matchmaking screen. Opening it connects the fight client and sends the pick-up request;
    /// it counts the estimated waiting time down, and its cancel button asks the server to cancel.
    /// </summary>
    public class PickupView : UIView
    {
        /// <summary>
        /// Estimated waiting time in seconds.
        /// </summary>
        private const int ESTIMATED_TIME = 30;

        #region Field
        [UIWidgetAttribute("EstimatedTime")]
        private UILabel m_estimatedTime;

        [UIWidgetAttribute("CancelBtn")]
        private UISprite m_cancelBtn;
        #endregion

        #region 主体功能
        internal void Init()
        {
            UIEventListener.Get(m_cancelBtn.gameObject).onClick += OnCancelHandler;
            ObjectUtil.AddComponent<CountDownScript>(m_estimatedTime.gameObject).SetTotalTime(ESTIMATED_TIME, false);
            SocketManager.Instance.StartConnect(ClientType.Fight, OnFightConnected);
        }

        /// <summary>
        /// Stops the estimated-time countdown.
        /// </summary>
        internal void StopEstimatedTime()
        {
            if (m_estimatedTime != null)
            {
                m_estimatedTime.GetComponent<CountDownScript>().StopTotalTime();
            }
        }
        #endregion

        #region 事件响应
        /// <summary>
        /// Connected: asks for a normal battle. Not connected: matchmaking ends.
        /// </summary>
        private void OnFightConnected(int type, bool connected)
        {
            if (connected)
            {
                PickUpData data = new PickUpData();
                data.GameType = (int)GameType.NormalFight;
                SocketManager.Instance.Out.SendPickUpPkg(data);
            }
            else
            {
                Debug.LogWarning("Matchmaking: no connection to the fight server");
                GUIManager.Instance.PickupUI.StopPickup();
            }
        }

        void OnCancelHandler(GameObject go)
        {
            SocketManager.Instance.Out.SendPickUpCancelPkg();
        }
        #endregion
    }
}
