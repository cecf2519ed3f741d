// Stand-in for UFPS's vp_TargetEvent and vp_TargetEventOptions (plug-in stand-in; not the real UFPS).
using System;
using System.Collections.Generic;

/// <summary>Options for vp_TargetEvent.Send.</summary>
[Flags]
public enum vp_TargetEventOptions
{
    /// <summary>Sending to a target with no callback for the event is not an error.</summary>
    DontRequireReceiver = 1
}

/// <summary>
/// Events with one argument, sent to one target object: callbacks are registered per
/// (target, event name) and Send calls those of its target only.
/// </summary>
public static class vp_TargetEvent<T>
{
    #region Fields

    private static readonly Dictionary<object, Dictionary<string, List<Action<T>>>> m_callbacks =
        new Dictionary<object, Dictionary<string, List<Action<T>>>>();

    #endregion

    /// <summary>Registers a callback for the event name on target.</summary>
    public static void Register(object target, string eventName, Action<T> callback)
    {
        Dictionary<string, List<Action<T>>> events;
        if (!m_callbacks.TryGetValue(target, out events))
        {
            events = new Dictionary<string, List<Action<T>>>();
            m_callbacks.Add(target, events);
        }
        List<Action<T>> list;
        if (!events.TryGetValue(eventName, out list))
        {
            list = new List<Action<T>>();
            events.Add(eventName, list);
        }
        list.Add(callback);
    }

    /// <summary>Removes one registration of callback for the event name on target (none is ignored).</summary>
    public static void Unregister(object target, string eventName, Action<T> callback)
    {
        Dictionary<string, List<Action<T>>> events;
        List<Action<T>> list;
        if (target == null || eventName == null || !m_callbacks.TryGetValue(target, out events) || !events.TryGetValue(eventName, out list))
        {
            return;
        }
        list.Remove(callback);
        if (list.Count == 0) { events.Remove(eventName); }
        if (events.Count == 0) { m_callbacks.Remove(target); }
    }

    /// <summary>
    /// Calls the target's callbacks for the event name with arg, in registration order (callbacks may
    /// unregister themselves). Without DontRequireReceiver a target with no callback throws.
    /// </summary>
    public static void Send(object target, string eventName, T arg, vp_TargetEventOptions options)
    {
        Dictionary<string, List<Action<T>>> events;
        List<Action<T>> list;
        if (target == null || eventName == null || !m_callbacks.TryGetValue(target, out events) || !events.TryGetValue(eventName, out list))
        {
            if ((options & vp_TargetEventOptions.DontRequireReceiver) == 0)
            {
                throw new InvalidOperationException(string.Format("vp_TargetEvent: no receiver for '{0}' on {1}.", eventName, target));
            }
            return;
        }
        foreach (Action<T> callback in list.ToArray())
        {
            callback(arg);
        }
    }
}
