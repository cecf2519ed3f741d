using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens one float property of a component over time, e.g. a progress bar's "value"
/// or a sprite's "fillAmount".
/// </summary>
public class TweenProperty : MonoBehaviour
{
    #region Field
    private Component m_target;
    private string m_property;
    private float m_from;
    private float m_to;
    private float m_duration;
    private float m_elapsed;
    #endregion

    /// <summary>
    /// Tweens the T component of go from hash["from"] to hash["to"] over hash["duration"]
    /// seconds, on the member named hash["property"]. A running tween of the same member is
    /// restarted with the new values.
    /// </summary>
    public static TweenProperty Begin<T>(GameObject go, Hashtable hash) where T : Component
    {
        Component target = go.GetComponent<T>();
        string property = Convert.ToString(hash["property"]);
        TweenProperty tween = null;
        foreach (TweenProperty item in go.GetComponents<TweenProperty>())
        {
            if (item.m_target == target && item.m_property == property)
            {
                tween = item;
            }
        }
        if (tween == null)
        {
            tween = go.AddComponent<TweenProperty>();
        }
        tween.m_target = target;
        tween.m_property = property;
        tween.m_from = Convert.ToSingle(hash["from"]);
        tween.m_to = Convert.ToSingle(hash["to"]);
        tween.m_duration = Convert.ToSingle(hash["duration"]);
        tween.m_elapsed = 0f;
        tween.enabled = true;
        tween.SetValue(tween.m_duration > 0f ? tween.m_from : tween.m_to);
        return tween;
    }

    void Update()
    {
        m_elapsed += Time.deltaTime;
        float t = m_duration > 0f ? Mathf.Clamp01(m_elapsed / m_duration) : 1f;
        SetValue(Mathf.Lerp(m_from, m_to, t));
        if (t >= 1f)
        {
            enabled = false;
        }
    }

    private void SetValue(float value)
    {
        m_target.GetType().GetProperty(m_property).SetValue(m_target, value);
    }
}
