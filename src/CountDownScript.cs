using UnityEngine;

/// <summary>
/// Counts a time down on the UILabel of its object, one second at a time, and calls PerCallBack
/// after each second; it stops at zero or on StopTotalTime.
/// </summary>
public class CountDownScript : MonoBehaviour
{
    /// <summary>
    /// Called once for every second counted.
    /// </summary>
    public EventDelegate.Callback PerCallBack;

    #region Field
    private int m_leftTime;
    private float m_elapsed;
    private bool m_running;
    private bool m_showHour;
    #endregion

    #region 主体功能
    /// <summary>
    /// Starts counting down from totalTime seconds, shown as "mm:ss" (or "hh:mm:ss" with
    /// showHour).
    /// </summary>
    public void SetTotalTime(int totalTime, bool showHour)
    {
        m_leftTime = totalTime;
        m_showHour = showHour;
        m_elapsed = 0f;
        m_running = totalTime > 0;
        ShowTime();
    }

    /// <summary>
    /// Stops counting; the label keeps the time it shows.
    /// </summary>
    public void StopTotalTime()
    {
        m_running = false;
    }
    #endregion

    void Update()
    {
        if (!m_running)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        while (m_running && m_elapsed >= 1f)
        {
            m_elapsed -= 1f;
            m_leftTime--;
            ShowTime();
            if (PerCallBack != null)
            {
                PerCallBack();
            }
            if (m_leftTime <= 0)
            {
                m_running = false;
            }
        }
    }

    private void ShowTime()
    {
        int time = Mathf.Max(m_leftTime, 0);
        GetComponent<UILabel>().text = m_showHour
            ? string.Format("{0:00}:{1:00}:{2:00}", time / 3600, time / 60 % 60, time % 60)
            : string.Format("{0:00}:{1:00}", time / 60, time % 60);
    }
}
