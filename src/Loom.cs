using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands work from other threads (the socket receive threads) to the main thread: queued actions
/// run in order in the next Update of the one Loom object.
/// </summary>
public class Loom : MonoBehaviour
{
    #region Field
    private static Loom m_current;
    private static readonly List<Action> m_actions = new List<Action>();
    #endregion

    #region 主体功能
    /// <summary>
    /// Creates the Loom object (kept across levels) if there is none. Call it on the main thread
    /// before anything is queued.
    /// </summary>
    public static void Initialize()
    {
        if (m_current == null)
        {
            GameObject go = new GameObject("Loom");
            DontDestroyOnLoad(go);
            m_current = go.AddComponent<Loom>();
        }
    }

    /// <summary>
    /// Queues action to run on the main thread; safe to call from any thread.
    /// </summary>
    public static void QueueOnMainThread(Action action)
    {
        lock (m_actions)
        {
            m_actions.Add(action);
        }
    }
    #endregion

    void Update()
    {
        Action[] actions;
        lock (m_actions)
        {
            actions = m_actions.ToArray();
            m_actions.Clear();
        }
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i]();
        }
    }
}
