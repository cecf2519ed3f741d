// Stand-in for NGUI's UIPanel, UIScrollView and SpringPanel, written from this project's callers; not NGUI.
using System;
using UnityEngine;

/// <summary>
/// A group of widgets drawn together, optionally clipped to a view. Nothing is drawn.
/// </summary>
public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// Draw order among panels.
    /// </summary>
    public int depth;

    /// <summary>
    /// Size of the clipped view in the panel's units; zero when the panel is not clipped (set
    /// from the prefab).
    /// </summary>
    public Vector2 clipSize;

    /// <summary>
    /// Centre of the clipped view relative to the panel's origin. When the panel moves, this moves
    /// the other way, so the view stays where it is while the content scrolls.
    /// </summary>
    public Vector2 clipOffset;

    /// <summary>
    /// Size of the view: the clip size, or the screen's size when the panel is not clipped.
    /// </summary>
    public Vector2 GetViewSize()
    {
        if (clipSize.x > 0f && clipSize.y > 0f)
        {
            return clipSize;
        }
        return new Vector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Moves the panel by delta in its parent's units while its view stays in place (the panel is
    /// taken to be unscaled).
    /// </summary>
    internal static void MoveContent(GameObject go, Vector3 delta)
    {
        go.transform.localPosition = go.transform.localPosition + delta;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = panel.clipOffset - new Vector2(delta.x, delta.y);
        }
    }
}

/// <summary>
/// A clipped panel whose content (the widgets below it) is dragged within the view. Input
/// reaches it as the messages "OnPress" (bool) and "OnDrag" (Vector2 in UI units).
/// </summary>
public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// Axes the content can be dragged along.
    /// </summary>
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    /// <summary>
    /// Handler of a drag notification.
    /// </summary>
    public delegate void OnDragNotification();

    /// <summary>
    /// Axes the content can be dragged along (set from the prefab).
    /// </summary>
    public Movement movement = Movement.Horizontal;

    /// <summary>
    /// Called when a drag ends (the press is released).
    /// </summary>
    public OnDragNotification onDragFinished;

    /// <summary>
    /// Called while the content glides on after a drag; the stand-in has no gliding.
    /// </summary>
    public OnDragNotification onMomentumMove;

    /// <summary>
    /// The panel on this object.
    /// </summary>
    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Whether the content is wider than the view.
    /// </summary>
    public bool shouldMoveHorizontally
    {
        get
        {
            Vector2 min, max;
            return GetContentBounds(out min, out max) && max.x - min.x > panel.GetViewSize().x + 0.5f;
        }
    }

    /// <summary>
    /// Whether the content is taller than the view.
    /// </summary>
    public bool shouldMoveVertically
    {
        get
        {
            Vector2 min, max;
            return GetContentBounds(out min, out max) && max.y - min.y > panel.GetViewSize().y + 0.5f;
        }
    }

    /// <summary>
    /// Moves the content back into the view along the movement axes: content that fits starts at
    /// the view's left (top) edge; larger content leaves no gap at either edge. Instant moves at
    /// once, otherwise a <see cref="SpringPanel"/> moves it. Returns whether it had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Vector2 min, max;
        if (!GetContentBounds(out min, out max))
        {
            return false;
        }
        Vector2 size = panel.GetViewSize();
        Vector2 viewMin = panel.clipOffset - size * 0.5f;
        float dx = movement == Movement.Vertical ? 0f : Restrict(min.x, max.x, viewMin.x, viewMin.x + size.x, true);
        float dy = movement == Movement.Horizontal ? 0f : Restrict(min.y, max.y, viewMin.y, viewMin.y + size.y, false);
        if (Math.Abs(dx) < 0.001f && Math.Abs(dy) < 0.001f)
        {
            return false;
        }
        Vector3 delta = new Vector3(dx, dy, 0f);
        if (instant)
        {
            UIPanel.MoveContent(gameObject, delta);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + delta, 13f);
        }
        return true;
    }

    /// <summary>
    /// How far content spanning [cMin, cMax] must move to lie in [vMin, vMax]; content that fits
    /// goes to vMin when toMin, else to vMax.
    /// </summary>
    private static float Restrict(float cMin, float cMax, float vMin, float vMax, bool toMin)
    {
        if (cMax - cMin <= vMax - vMin)
        {
            return toMin ? vMin - cMin : vMax - cMax;
        }
        if (cMin > vMin)
        {
            return vMin - cMin;
        }
        if (cMax < vMax)
        {
            return vMax - cMax;
        }
        return 0f;
    }

    /// <summary>
    /// Box around the active widgets below this object, in this object's units.
    /// </summary>
    private bool GetContentBounds(out Vector2 min, out Vector2 max)
    {
        min = new Vector2(float.MaxValue, float.MaxValue);
        max = new Vector2(float.MinValue, float.MinValue);
        bool found = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            if (w.gameObject == gameObject)
            {
                continue;
            }
            Vector3 a = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-w.width * 0.5f, -w.height * 0.5f, 0f)));
            Vector3 b = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(w.width * 0.5f, w.height * 0.5f, 0f)));
            min = new Vector2(Math.Min(min.x, Math.Min(a.x, b.x)), Math.Min(min.y, Math.Min(a.y, b.y)));
            max = new Vector2(Math.Max(max.x, Math.Max(a.x, b.x)), Math.Max(max.y, Math.Max(a.y, b.y)));
            found = true;
        }
        return found;
    }

    /// <summary>
    /// A press stops any spring; its release ends the drag.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            SpringPanel spring = GetComponent<SpringPanel>();
            if (spring != null)
            {
                spring.enabled = false;
            }
        }
        else if (onDragFinished != null)
        {
            onDragFinished();
        }
    }

    /// <summary>
    /// Drags the content by delta along the movement axes.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        float dx = movement == Movement.Vertical ? 0f : delta.x;
        float dy = movement == Movement.Horizontal ? 0f : delta.y;
        UIPanel.MoveContent(gameObject, new Vector3(dx, dy, 0f));
    }
}

/// <summary>
/// Moves its object's local position to a target over the frames, fast at first and slowing
/// down, keeping a panel's view in place.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    /// <summary>
    /// Handler called when the target is reached.
    /// </summary>
    public delegate void OnFinished();

    private bool m_moving;

    /// <summary>
    /// Local position moved to.
    /// </summary>
    public Vector3 target;

    /// <summary>
    /// How fast the position closes in: each second the remaining distance shrinks by e^strength.
    /// </summary>
    public float strength = 10f;

    /// <summary>
    /// Called once when the target is reached; <see cref="Begin"/> clears it.
    /// </summary>
    public OnFinished onFinished;

    /// <summary>
    /// Starts moving go (adding the component when it has none) to the local position pos;
    /// replaces any earlier target and finished handler.
    /// </summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.m_moving = true;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        if (!m_moving)
        {
            return;
        }
        Vector3 current = transform.localPosition;
        float step = 1f - (float)Math.Exp(-strength * Time.deltaTime);
        Vector3 next = current + (target - current) * step;
        bool arrived = (target - next).magnitude < 0.01f;
        if (arrived)
        {
            next = target;
        }
        UIPanel.MoveContent(gameObject, next - current);
        if (arrived)
        {
            m_moving = false;
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
