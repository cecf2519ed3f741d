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
    private float m_delay;
    private bool m_isLocal;
    private string m_onComplete;
    private GameObject m_onCompleteTarget;
    private object m_onCompleteParams;
    private bool m_started;
    private float m_elapsed;
    private Vector3 m_start;

    #region Calls

    /// <summary>
    /// Moves go to the world position over time seconds.
    /// </summary>
    public static void MoveTo(GameObject go, Vector3 position, float time)
    {
        Launch(go, Kind.MoveTo, position, time, null);
    }

    /// <summary>
    /// Moves go as args say: "position" (Vector3), "time" (seconds, default 1), "delay",
    /// "islocal" (move the local position), "oncomplete" (a message sent at the end to
    /// "oncompletetarget" or go, with "oncompleteparams").
    /// </summary>
    public static void MoveTo(GameObject go, Hashtable args)
    {
        Launch(go, Kind.MoveTo, (Vector3)args["position"], GetFloat(args, "time", 1f), args);
    }

    /// <summary>
    /// Moves go by amount (world units) over time seconds.
    /// </summary>
    public static void MoveAdd(GameObject go, Vector3 amount, float time)
    {
        Launch(go, Kind.MoveAdd, amount, time, null);
    }

    /// <summary>
    /// Adds to go's local scale as args say: "amount" (Vector3), "time" (seconds, default 1),
    /// "delay", and "oncomplete" as for <see cref="MoveTo(GameObject, Hashtable)"/>.
    /// </summary>
    public static void ScaleAdd(GameObject go, Hashtable args)
    {
        Launch(go, Kind.ScaleAdd, (Vector3)args["amount"], GetFloat(args, "time", 1f), args);
    }

    /// <summary>
    /// Shakes go's position randomly by up to amount on each axis, less and less over time
    /// seconds, then puts it back.
    /// </summary>
    public static void ShakePosition(GameObject go, Vector3 amount, float time)
    {
        Launch(go, Kind.ShakePosition, amount, time, null);
    }

    #endregion

    #region Tween

    private static void Launch(GameObject go, Kind kind, Vector3 value, float time, Hashtable args)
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
        if (args != null)
        {
            tween.m_delay = GetFloat(args, "delay", 0f);
            tween.m_isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
            tween.m_onComplete = args["oncomplete"] as string;
            tween.m_onCompleteTarget = args["oncompletetarget"] as GameObject;
            tween.m_onCompleteParams = args["oncompleteparams"];
        }
    }

    private static float GetFloat(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    private Vector3 Position
    {
        get { return m_isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (m_isLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    private void Update()
    {
        if (m_delay > 0f)
        {
            m_delay -= Time.deltaTime;
            return;
        }
        if (!m_started)
        {
            m_started = true;
            m_start = m_kind == Kind.ScaleAdd ? transform.localScale : Position;
        }
        m_elapsed += Time.deltaTime;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        switch (m_kind)
        {
            case Kind.MoveTo:
                Position = m_start + (m_value - m_start) * t;
                break;
            case Kind.MoveAdd:
                Position = m_start + m_value * t;
                break;
            case Kind.ScaleAdd:
                transform.localScale = m_start + m_value * t;
                break;
            case Kind.ShakePosition:
                float left = t < 1f ? 1f - t : 0f;
                Position = m_start + new Vector3(Shake(m_value.x), Shake(m_value.y), Shake(m_value.z)) * left;
                break;
        }
        if (t >= 1f)
        {
            enabled = false;
            Destroy(this);
            if (!string.IsNullOrEmpty(m_onComplete))
            {
                GameObject target = m_onCompleteTarget != null ? m_onCompleteTarget : gameObject;
                target.SendMessage(m_onComplete, m_onCompleteParams, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private static float Shake(float amount)
    {
        return (float)(s_random.NextDouble() * 2.0 - 1.0) * amount;
    }

    #endregion
}
