using System.Collections;
using UnityEngine;

/// <summary>
/// A handle on a coroutine that runs on a hidden, always-present object, so it goes on whatever
/// happens to the object that started it. It starts at once or later through Start, and Stop ends
/// it before its next step.
/// </summary>
public class Task
{
    #region Field
    private static TaskRunner m_runner;
    private readonly IEnumerator m_routine;
    private bool m_running;
    #endregion

    /// <summary>
    /// Wraps routine; autoStart starts it now, otherwise Start does.
    /// </summary>
    public Task(IEnumerator routine, bool autoStart = true)
    {
        m_routine = routine;
        if (autoStart)
        {
            Start();
        }
    }

    #region 主体功能
    /// <summary>
    /// Starts the routine; it runs to its first yield at once. Does nothing while running.
    /// </summary>
    public void Start()
    {
        if (m_running)
        {
            return;
        }
        m_running = true;
        if (m_runner == null)
        {
            GameObject go = new GameObject("TaskRunner");
            Object.DontDestroyOnLoad(go);
            m_runner = go.AddComponent<TaskRunner>();
        }
        m_runner.StartCoroutine(Run());
    }

    /// <summary>
    /// Stops the routine; it takes no further step.
    /// </summary>
    public void Stop()
    {
        m_running = false;
    }
    #endregion

    private IEnumerator Run()
    {
        while (m_running)
        {
            if (m_routine != null && m_routine.MoveNext())
            {
                yield return m_routine.Current;
            }
            else
            {
                m_running = false;
            }
        }
    }

    /// <summary>
    /// The hidden object's component that runs the tasks' coroutines.
    /// </summary>
    private class TaskRunner : MonoBehaviour
    {
    }
}
