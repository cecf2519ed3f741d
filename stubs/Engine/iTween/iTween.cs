// Stand-in for iTween, written from this project's callers; not iTween.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves, scales or shakes an object evenly over a time in the frame loop. Each call adds one
/// iTween component to the object, which removes itself when done; a new tween of the same kind
/// replaces the one running.
/// </summary>
public class iTween : MonoBehaviour
{
    private enum Kind
    {
        MoveTo,
        MoveAdd,
        ScaleAdd,
        ShakePosition,
    }

    private static readonly System.Random s_random = new System.Random();

    private Kind m_kind;
    private Vector3 m_value;
    private float m_time = 1f;
    private float m_elapsed;
    private Vector3 m_start;

    #region Calls

    /// <summary>
    /// Moves go to the world position over time seconds.
    /// </summary>
    public static void MoveTo(GameObject go, Vector3 position, float time)
    {
        Launch(go, Kind.MoveTo, position, time);
    }

    /// <summary>
    /// Moves go as args say: "position" (Vector3), "time" (seconds, default 1).
    /// </summary>
    public static void MoveTo(GameObject go, Hashtable args)
    {
        Launch(go, Kind.MoveTo, (Vector3)args["position"], GetTime(args));
    }

    /// <summary>
    /// Moves go by amount (world units) over time seconds.
    /// </summary>
    public static void MoveAdd(GameObject go, Vector3 amount, float time)
    {
        Launch(go, Kind.MoveAdd, amount, time);
    }

    /// <summary>
    /// Adds to go's local scale as args say: "amount" (Vector3), "time" (seconds, default 1).
    /// </summary>
    public static void ScaleAdd(GameObject go, Hashtable args)
    {
        Launch(go, Kind.ScaleAdd, (Vector3)args["amount"], GetTime(args));
    }

    /// <summary>
    /// Shakes go's position randomly by up to amount on each axis, less and less over time
    /// seconds, then puts it back.
    /// </summary>
    public static void ShakePosition(GameObject go, Vector3 amount, float time)
    {
        Launch(go, Kind.ShakePosition, amount, time);
    }

    #endregion

    #region Tween

    private static void Launch(GameObject go, Kind kind, Vector3 value, float time)
    {
        foreach (iTween running in go.GetComponents<iTween>())
        {
            if (running.m_kind == kind && running.enabled)
            {
                running.enabled = false;
                Destroy(running);
            }
        }
        iTween tween = go.AddComponent<iTween>();
        tween.m_kind = kind;
        tween.m_value = value;
        tween.m_time = time;
    }

    private static float GetTime(Hashtable args)
    {
        return args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
    }

    /// <summary>
    /// The tween starts from where the object is when its first frame comes.
    /// </summary>
    private void Start()
    {
        m_start = m_kind == Kind.ScaleAdd ? transform.localScale : transform.position;
    }

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        switch (m_kind)
        {
            case Kind.MoveTo:
                transform.position = m_start + (m_value - m_start) * t;
                break;
            case Kind.MoveAdd:
                transform.position = m_start + m_value * t;
                break;
            case Kind.ScaleAdd:
                transform.localScale = m_start + m_value * t;
                break;
            case Kind.ShakePosition:
                float left = t < 1f ? 1f - t : 0f;
                transform.position = m_start + new Vector3(Shake(m_value.x), Shake(m_value.y), Shake(m_value.z)) * left;
                break;
        }
        if (t >= 1f)
        {
            enabled = false;
            Destroy(this);
        }
    }

    private static float Shake(float amount)
    {
        return (float)(s_random.NextDouble() * 2.0 - 1.0) * amount;
    }

    #endregion
}
