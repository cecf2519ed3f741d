// Stand-in for NGUI's UITweener, TweenPosition, TweenAlpha and TweenScale, written from this project's callers; not NGUI.
using UnityEngine;

/// <summary>
/// Moves a value from <c>from</c> to <c>to</c> evenly over <see cref="duration"/> seconds of frame
/// time, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    private float m_elapsed;

    /// <summary>
    /// Length of the tween in seconds.
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// Sets the value at factor (0 = from, 1 = to).
    /// </summary>
    protected abstract void Sample(float factor);

    /// <summary>
    /// Starts the tween over from the beginning; a duration of 0 or less sets the end value at
    /// once.
    /// </summary>
    protected void Restart(float seconds)
    {
        duration = seconds;
        m_elapsed = 0f;
        if (seconds <= 0f)
        {
            Sample(1f);
            enabled = false;
        }
        else
        {
            enabled = true;
        }
    }

    /// <summary>
    /// The tween of type T on go, added when it has none.
    /// </summary>
    protected static T Get<T>(GameObject go) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        return tween;
    }

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        float factor = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
        Sample(factor);
        if (factor >= 1f)
        {
            enabled = false;
        }
    }
}

/// <summary>
/// Tweens its object's local position.
/// </summary>
public class TweenPosition : UITweener
{
    /// <summary>
    /// Start position.
    /// </summary>
    public Vector3 from;

    /// <summary>
    /// End position.
    /// </summary>
    public Vector3 to;

    /// <summary>
    /// Tweens go's local position from where it is to pos over duration seconds.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Get<TweenPosition>(go);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.Restart(duration);
        return tween;
    }

    protected override void Sample(float factor)
    {
        transform.localPosition = from + (to - from) * factor;
    }
}

/// <summary>
/// Tweens the alpha of the widget on its object.
/// </summary>
public class TweenAlpha : UITweener
{
    /// <summary>
    /// Start alpha.
    /// </summary>
    public float from = 1f;

    /// <summary>
    /// End alpha.
    /// </summary>
    public float to = 1f;

    /// <summary>
    /// Tweens go's alpha from what it is to alpha over duration seconds.
    /// </summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Get<TweenAlpha>(go);
        tween.from = go.GetComponent<UIWidget>().alpha;
        tween.to = alpha;
        tween.Restart(duration);
        return tween;
    }

    protected override void Sample(float factor)
    {
        GetComponent<UIWidget>().alpha = from + (to - from) * factor;
    }
}

/// <summary>
/// Tweens its object's local scale.
/// </summary>
public class TweenScale : UITweener
{
    /// <summary>
    /// Start scale.
    /// </summary>
    public Vector3 from = Vector3.one;

    /// <summary>
    /// End scale.
    /// </summary>
    public Vector3 to = Vector3.one;

    /// <summary>
    /// Tweens go's local scale from what it is to scale over duration seconds.
    /// </summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Get<TweenScale>(go);
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.Restart(duration);
        return tween;
    }

    protected override void Sample(float factor)
    {
        transform.localScale = from + (to - from) * factor;
    }
}
