using UnityEngine;

namespace Bow.Audio
{
    /// <summary>
    /// Plays the game's sounds and background music by name. This build has no sound output, so
    /// it only logs each change of background music.
    /// </summary>
    public class AudioManager
    {
        #region Field
        private static AudioManager m_instance;
        private string m_bgMusic = string.Empty;
        #endregion

        /// <summary>
        /// The one audio manager.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new AudioManager();
                }
                return m_instance;
            }
        }

        #region 主体功能
        /// <summary>
        /// Plays a sound effect; once: played a single time rather than looped.
        /// </summary>
        public void Play(string name, bool once)
        {
        }

        /// <summary>
        /// Switches the background music to name. The same music already playing goes on unless
        /// restart is set; loop keeps it repeating.
        /// </summary>
        public void PlayBgMusic(string name, bool restart, bool loop)
        {
            if (!restart && m_bgMusic == name)
            {
                return;
            }
            m_bgMusic = name;
            Debug.Log("Background music: " + name + (loop ? " (loop)" : string.Empty));
        }
        #endregion
    }
}
