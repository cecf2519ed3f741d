/*
 * Shows a modal alert built from a pooled prefab and decides what its confirm button does from the
 * stored alert type. Load creates the instance, binds the attributed widgets and adds a mask.
 * SetView then fills the texts and records the type, and Init hooks the click and shows the view.
 * On click, the type picks one of four actions: a reconnect, a game exit, or a call into the
 * Android activity. ConnectCallback hides the shared alert and, for one of its two type codes,
 * shows it again when the connection failed.
 */
using ServerLibrary;
using Bow.Data;
using Bow.Event;
using Bow.LuaToCS;
using Bow.Network;
using Bow.Scene;
using Bow.UI.Interface;
using Bow.Util;
using LuaFramework;
using System;
using UnityEngine;
namespace Bow.UI
{
    public class AlertView : UIView
    {
        //Label
        private UILabel m_confirmBtnLabel;
        [UIWidgetAttribute("DescTxt")]
        private UILabel m_descLabel;
        [UIWidgetAttribute("NoErrorDescTxt")]
        private UILabel m_noErrorDescTxt;
        [UIWidgetAttribute("ErrorTips")]
        private UISprite m_errorTips;
        [UIWidgetAttribute("TitleTxt")]
        private UILabel m_titleLabel;
        //Button
        [UIWidgetAttribute("ConfirmBtn")]
        private UISprite m_confirmBtn;
        /// <summary>
        /// Set by SetView and read on every confirm click; a type matched by none of the branches
        /// in OnCloseHandler makes the button do nothing.
        /// </summary>
        private AlertType alertType;

        /// <summary>
        /// Destroys any earlier instance before loading, so a second Load does not leave two
        /// copies. Widgets are bound here, so Load must run before SetView, which writes to those
        /// widget fields.
        /// </summary>
        internal override void Load(string prefabName, Transform root, IUIController control)
        {
            this.uiControl = control;
            if (ui != null)
            {
                UnityEngine.Object.Destroy(ui);
            }
            ui = ObjectPoolManager.Instance.LoadObjectByName(prefabName, root, true);
            this.prefabName = prefabName;
            ui.transform.localPosition = Vector3.zero;
            ui.transform.localScale = Vector3.one;
            //加载UI组件
            LoadUIWidget();
            //添加蒙板
            CreatMask();
        }
        /// <summary>
        /// The handler is added with +=, so each call to Init adds one more subscription and a
        /// click then runs OnCloseHandler once per subscription.
        /// </summary>
        internal void Init()
        {
            UIEventListener.Get(m_confirmBtn.gameObject).onClick += OnCloseHandler;
            this.Show();
        }
        /// <summary>
        /// Does not hide the alert itself; for the two connect types the alert stays up until
        /// ConnectCallback reports the result.
        /// </summary>
        void OnCloseHandler(GameObject go)
        {
            if (alertType == AlertType.ConnectServerFail)
            {
                SocketManager.Instance.StartConnect(ClientType.Main, ConnectCallback);
            }
            else if (alertType == AlertType.ServerMaintenance)
            {
                LuaToCSFunction.ExitGame();
            }
            else if (alertType == AlertType.ReconnectFight)
            {
                string ip = ConfigManager.Instance.FightIp;
                int port = ConfigManager.Instance.FightPort;
                SocketManager.Instance.ConnectServerTask(ClientType.Fight, ip, port, ConnectCallback);
            }
            else if (alertType == AlertType.GoToShopUpdateAPP)
            {
                // Reaches the current Unity activity through JNI and calls launchAppDetail on it;
                // AndroidJavaClass works only in an Android player.
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("launchAppDetail");
            }
        }
        /// <summary>
        /// Hides the alert through GUIManager before branching, so every result starts from a
        /// hidden alert. For type 9200 a failure leaves it hidden; for type 9300 a failure shows it
        /// again so the player can retry.
        /// </summary>
        private void ConnectCallback(int type, bool connected)
        {
            GUIManager.Instance.AlertView.Hide();
            if (type == 9200)
            {
                if (connected)
                {
                    AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr").StartMain();
                }
            }
            else if (type == 9300)
            {
                if (connected)
                {
                    // A successful fight connection is followed at once by a reconnect packet with
                    // FightingFlag set.
                    PublicData.SocketData.CtoS.Game.ReconnectFightCSData perLoad = new PublicData.SocketData.CtoS.Game.ReconnectFightCSData();
                    perLoad.FightingFlag = true;
                    SocketManager.Instance.Out.SendReconnectPkg(perLoad);
                }
                else
                {
                    GUIManager.Instance.AlertView.Show();
                }

            }
        }
        internal void SetView(AlertModel model)
        {
            this.alertType = model.AlertType;
            // NGUI draws panels with a higher depth above those with a lower depth, so 21 decides
            // where this alert sits among the other panels.
            ui.GetComponent<UIPanel>().depth = 21;
            // FindChild returns null when the button has no child named BtnLabel, and the
            // .gameObject access then throws a NullReferenceException.
            m_confirmBtnLabel = this.m_confirmBtn.transform.FindChild("BtnLabel").gameObject.GetComponent<UILabel>();
            m_confirmBtnLabel.text = model.BtnText;
            this.m_titleLabel.text = model.Title;
            this.m_descLabel.text = model.Desc;
            // Error layout: the description and the error icon are shown and the no-error text is
            // hidden.
            this.m_descLabel.gameObject.SetActive(true);
            this.m_noErrorDescTxt.gameObject.SetActive(false);
            this.m_errorTips.gameObject.SetActive(true);

        }
        /// <summary>
        /// Loads only when Hide has released the instance, so calling Show on a visible alert does
        /// nothing; a reload is parented to AppConfig.UIRoot.
        /// </summary>
        internal override void Show()
        {
            if (ui == null)
            {
                ui = ObjectPoolManager.Instance.LoadObjectByName(prefabName, AppConfig.UIRoot);
                ui.transform.localPosition = Vector3.zero;
                ui.transform.localScale = Vector3.one;
                SetMaskShow(true);
            }
        }

        /// <summary>
        /// Returns the instance to the object pool and clears ui, which lets the next Show load a
        /// fresh copy.
        /// </summary>
        internal override void Hide()
        {
            if (ui != null)
            {
                ObjectPoolManager.Instance.PoolDestroy(ui);
                ui = null;
                
            }

        }

    }
}
