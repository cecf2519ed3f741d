/*
 * Defines the lifecycle shared by UI controllers: a controller owns a model built at construction
 * and a view built lazily on first Show, and tracks loaded and shown flags. A controller can stack
 * on a previous one: setting PreController hides that one, and Hide shows it again and clears the
 * link. Show loads when needed, then runs InitEventHandler before the view is shown, so subclasses
 * push model data to the view there.
 */
using UnityEngine;
using Bow.Util;

namespace Bow.UI.Interface
{
    public abstract class IUIController
    {
        protected bool bIsShow = false;
        protected bool bIsLoaded = false;
        public bool IsShow
        {
            get { return bIsShow; }
        }
        public bool IsLoaded
        {
            get { return bIsLoaded; }
        }

        private IUIController m_preController = null;
        /// <summary>
        /// Setting a non-null value hides that controller at once; setting null only clears the
        /// link.
        /// </summary>
        public IUIController PreController 
        {
            set 
            {
                m_preController = value;
                if (m_preController != null)
                    m_preController.Hide();
            }
            get { return m_preController; }
        }
        /// <summary>
        /// Set by subclass constructors; Load passes it to the view to pick the prefab.
        /// </summary>
        protected string sPrefabName;

        public abstract void Load();
        public abstract void Show();
        public abstract void Hide();
        public abstract void Release();

        protected abstract void InitEventHandler();

        protected abstract void InitView();

        protected IUIController() { }
    }
    /// <summary>
    /// UI 有限状态机的基类(Base class):
    /// 内部实现了view和model的构建，
    /// 以及通用的 Show，Hide，Load，Release函数。
    /// UI显示和隐藏的控制器。
    /// </summary>
    /// <typeparam name="Model"></typeparam>
    /// <typeparam name="View"></typeparam>
    public abstract class UIController<Model, View> : IUIController where Model : UIModel, new()
                                                                    where View : UIView, new()
    {
        protected Model model;
        protected View view;

        public UIController()
        {
            model = new Model();
            model.Load();
        }


        public View uiView { get { return view; } }
        public Model uiModel { get { return model; } }

        public override void Load()
        {
            // A fresh view object is made on every load, so view fields start from their defaults.
            view = new View();
            view.Load(sPrefabName, AppConfig.UIRoot, this);
            InitView();
            bIsLoaded = true;
        }

        public override void Release()
        {
            view.Release();
            view = null;
            bIsLoaded = false;
            bIsShow = false;
        }

        public override void Show()
        {
            if (!bIsLoaded)
            {
                Load();
            }

            InitEventHandler();
            view.Show();
            bIsShow = true;
        }


        public override void Hide()
        {
            // The previous controller is shown before the link is cleared; clearing goes through
            // the setter, which hides nothing for null.
            if (PreController != null)
            {
                PreController.Show();
                PreController = null;
            }
            view.Hide();
            bIsShow = false;
        }

        protected virtual void RemoveViewEvent()
        {

        }
    }
}
