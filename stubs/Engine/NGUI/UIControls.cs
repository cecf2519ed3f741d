// Stand-in for NGUI's UIProgressBar, UISlider, UIToggle, UIButton, UIButtonScale, UIEventListener and EventDelegate, written from this project's callers; not NGUI.
using UnityEngine;

/// <summary>
/// A bar that shows a value from 0 to 1.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    private float m_value = 1f;

    /// <summary>
    /// The value shown, 0 to 1.
    /// </summary>
    public float value
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}

/// <summary>
/// A progress bar with a thumb.
/// </summary>
public class UISlider : UIProgressBar
{
    /// <summary>
    /// The object that marks the value on the bar.
    /// </summary>
    public Transform thumb;
}

/// <summary>
/// An on/off button; sibling toggles that share a non-zero <see cref="group"/> act as tabs, one on
/// at a time.
/// </summary>
public class UIToggle : MonoBehaviour
{
    private bool m_value;

    /// <summary>
    /// Group of tabs this toggle belongs to; 0 for none (set from the prefab).
    /// </summary>
    public int group;

    /// <summary>
    /// Whether the toggle is on. Turning a grouped toggle on turns off the other toggles of its
    /// group under the same parent.
    /// </summary>
    public bool value
    {
        get { return m_value; }
        set
        {
            m_value = value;
            if (value && group != 0 && transform != null && transform.parent != null)
            {
                foreach (Transform sibling in transform.parent)
                {
                    UIToggle other = sibling.GetComponent<UIToggle>();
                    if (other != null && other != this && other.group == group)
                    {
                        other.m_value = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A click turns a grouped toggle on and flips a free one.
    /// </summary>
    private void OnClick()
    {
        value = group != 0 || !m_value;
    }
}

/// <summary>
/// Marks a clickable button; clicks reach it as the "OnClick" message.
/// </summary>
public class UIButton : MonoBehaviour
{
}

/// <summary>
/// Scales a button when pressed; nothing is drawn, so only its enabled state matters.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}

/// <summary>
/// Hands the "OnClick" message of its object to <see cref="onClick"/>, so a click is
/// <c>go.SendMessage("OnClick")</c>.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    /// <summary>
    /// Handler of an event on an object.
    /// </summary>
    public delegate void VoidDelegate(GameObject go);

    /// <summary>
    /// Called with the object when it is clicked.
    /// </summary>
    public VoidDelegate onClick;

    /// <summary>
    /// The listener of the object, added when it has none.
    /// </summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}

/// <summary>
/// Holder of NGUI's callback type.
/// </summary>
public class EventDelegate
{
    /// <summary>
    /// A callback without arguments.
    /// </summary>
    public delegate void Callback();
}
