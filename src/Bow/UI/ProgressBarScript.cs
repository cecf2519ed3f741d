/*
 * Fills a progress bar over a countdown and then calls an optional callback with this object.
 * StartProgress is ignored while a run is active.
 */
using UnityEngine;

namespace Bow.UI
{
    public class ProgressBarScript : MonoBehaviour
    {
        public UIProgressBar m_progressBar;
        float m_totalTime;
        float m_changeTime;
        bool m_playFlag = false;

        UIEventListener.VoidDelegate m_callBack = null;

        internal void StartProgress(int changeTime, int totalTime, UIEventListener.VoidDelegate callback = null)
        {
            if (m_playFlag)
            {
                return;
            }
            m_playFlag = true;
            m_callBack = callback;
            m_changeTime = changeTime;
            m_totalTime = totalTime;
        }

        void Update()
        {
            if (m_playFlag == false)
            {
                return;
            }

            if (m_changeTime > 0)
            {
                m_changeTime -= Time.deltaTime;
                // The value is the elapsed share of the total; with total 10 and 4 seconds left it
                // is 0.6, rising toward 1 as the countdown ends.
                m_progressBar.value = (m_totalTime - m_changeTime) / m_totalTime;
            }
            else
            {
                m_playFlag = false;
                if (m_callBack != null)
                    m_callBack(gameObject);
            }
        }

        internal void SetFull()
        {
            m_progressBar.value = 1;
        }
    }
}
