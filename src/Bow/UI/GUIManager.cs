using Bow.UI.Interface;
using Bow.UI.Pickup;

namespace Bow.UI
{
    /// <summary>
    /// Holds the game's UI controllers: the dialogs (loading, alert, info tips, pick-up, result)
    /// and the battle HUD, the one UI that belongs to a scene.
    /// </summary>
    public class GUIManager
    {
        #region Field
        private static GUIManager m_instance;
        private LoadingController m_loadingView;
        private AlertController m_alertView;
        private BattleController m_battleUI;
        private PickupController m_pickupUI;
        private InfoTipsController m_infoTipsUI;
        private ResultController m_resultUI;
        #endregion

        /// <summary>
        /// The one UI manager.
        /// </summary>
        public static GUIManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new GUIManager();
                }
                return m_instance;
            }
        }

        #region 属性
        /// <summary>
        /// The loading (start-up) screen.
        /// </summary>
        public LoadingController LoadingView { get { return m_loadingView; } }

        /// <summary>
        /// The one-button alert dialog.
        /// </summary>
        public AlertController AlertView { get { return m_alertView; } }

        /// <summary>
        /// The battle HUD.
        /// </summary>
        public BattleController BattleUI { get { return m_battleUI; } }

        /// <summary>
        /// The matchmaking screen.
        /// </summary>
        public PickupController PickupUI { get { return m_pickupUI; } }

        /// <summary>
        /// The soldier info tips.
        /// </summary>
        public InfoTipsController InfoTipsUI { get { return m_infoTipsUI; } }

        /// <summary>
        /// The battle result screen.
        /// </summary>
        public ResultController ResultUI { get { return m_resultUI; } }
        #endregion

        #region 主体功能
        /// <summary>
        /// Creates the controllers; their views load when first shown.
        /// </summary>
        public void Init()
        {
            m_loadingView = new LoadingController();
            m_alertView = new AlertController();
            m_battleUI = new BattleController();
            m_pickupUI = new PickupController();
            m_infoTipsUI = new InfoTipsController();
            m_resultUI = new ResultController();
        }

        /// <summary>
        /// Shows a scene's UI (loading its view when needed).
        /// </summary>
        public void ShowScene(IUIController scene)
        {
            scene.Show();
        }

        /// <summary>
        /// Removes a scene's UI when its scene is left: the view is released, and the battle HUD
        /// starts over with a new controller so the next battle begins from empty counts.
        /// </summary>
        public void RemoveScene(IUIController scene)
        {
            if (scene.IsLoaded)
            {
                scene.Release();
            }
            if (scene == m_battleUI)
            {
                m_battleUI = new BattleController();
            }
        }
        #endregion
    }
}
