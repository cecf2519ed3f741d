using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Runs ThreadEvents one after another on a worker thread and calls each event's callback on
    /// the main thread (through Loom) when its work is done.
    /// </summary>
    public class ThreadManager : Manager
    {
        private readonly object m_lock = new object();
        private readonly Queue<KeyValuePair<ThreadEvent, Action<NotiData>>> m_events = new Queue<KeyValuePair<ThreadEvent, Action<NotiData>>>();
        private Thread m_thread;

        /// <summary>
        /// Queues ev for the worker thread; func gets the result on the main thread.
        /// </summary>
        public void AddEvent(ThreadEvent ev, Action<NotiData> func)
        {
            Loom.Initialize();
            lock (m_lock)
            {
                m_events.Enqueue(new KeyValuePair<ThreadEvent, Action<NotiData>>(ev, func));
                if (m_thread == null)
                {
                    m_thread = new Thread(OnThreadRun);
                    m_thread.IsBackground = true;
                    m_thread.Start();
                }
            }
        }

        /// <summary>
        /// Worker: takes the events until the queue is empty, then ends.
        /// </summary>
        private void OnThreadRun()
        {
            while (true)
            {
                KeyValuePair<ThreadEvent, Action<NotiData>> item;
                lock (m_lock)
                {
                    if (m_events.Count == 0)
                    {
                        m_thread = null;
                        return;
                    }
                    item = m_events.Dequeue();
                }
                NotiData result = item.Key.Key == "UpdateDownload" ? OnDownloadFile(item.Key.evParams) : null;
                if (result != null)
                {
                    Action<NotiData> func = item.Value;
                    Loom.QueueOnMainThread(() => func(result));
                }
            }
        }

        /// <summary>
        /// Downloads evParams[0] (URL) to evParams[1] (local file); the result carries the file.
        /// </summary>
        private NotiData OnDownloadFile(List<object> evParams)
        {
            string url = evParams[0].ToString();
            string file = evParams[1].ToString();
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, file);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Download failed: " + url + " " + e.Message);
                return null;
            }
            return new NotiData("UpdateDownload", file);
        }
    }
}
