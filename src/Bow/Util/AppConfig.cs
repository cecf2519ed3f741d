using UnityEngine;

namespace Bow.Util
{
    /// <summary>
    /// The scene roots the game places its objects under. Each is found by its object's name in
    /// the loaded scene ("UI_Root", "EffectRoot", "GameCamera", "EffectCamera") until it is set,
    /// and found again once the object it held is gone (a new level was loaded).
    /// </summary>
    public static class AppConfig
    {
        #region Field
        private static Transform m_uiRoot;
        private static Transform m_effectRoot;
        private static Transform m_gameCamera;
        private static Transform m_effectCamera;
        #endregion

        /// <summary>
        /// Parent of the UI views ("UI_Root").
        /// </summary>
        public static Transform UIRoot
        {
            get { return Get(ref m_uiRoot, "UI_Root"); }
            set { m_uiRoot = value; }
        }

        /// <summary>
        /// Parent of the world effects ("EffectRoot").
        /// </summary>
        public static Transform EffectRoot
        {
            get { return Get(ref m_effectRoot, "EffectRoot"); }
            set { m_effectRoot = value; }
        }

        /// <summary>
        /// The battle camera ("GameCamera").
        /// </summary>
        public static Transform GameCamera
        {
            get { return Get(ref m_gameCamera, "GameCamera"); }
            set { m_gameCamera = value; }
        }

        /// <summary>
        /// The camera that draws the effects ("EffectCamera").
        /// </summary>
        public static Transform EffectCamera
        {
            get { return Get(ref m_effectCamera, "EffectCamera"); }
            set { m_effectCamera = value; }
        }

        private static Transform Get(ref Transform field, string name)
        {
            if (field == null)
            {
                GameObject go = GameObject.Find(name);
                field = go == null ? null : go.transform;
            }
            return field;
        }
    }
}
