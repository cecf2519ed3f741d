// Stand-in for the Unity player loop (engine stand-in; not the real engine): the frame loop, object registry and message calls, written for this project's callers and its host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Drives the engine stand-in: frames, lifecycle messages, coroutines, destroys and level loads.</summary>
    public static class EngineHost
    {
        #region State
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Queue<Event> s_Events = new Queue<Event>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static float s_FixedTime;
        static bool s_InEndOfFrame;
        static string s_PendingLevel;

        /// <summary>Folder holding the Resources files (prefab JSON, text assets).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        /// <summary>Called with the level name by Application.LoadLevel after the old scene objects are gone; the host builds the level.</summary>
        public static Action<string> SceneLoader { get; set; }
        #endregion

        #region Host API
        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Time.m_DeltaTime = deltaTime * Time.timeScale;
            Time.m_Time += Time.m_DeltaTime;
            Time.frameCount++;

            RunStarts();

            // Fixed steps on the scaled clock.
            while (s_FixedTime + Time.fixedDeltaTime <= Time.m_Time + 1e-5f)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.m_InFixedStep = true;
                try { Broadcast("FixedUpdate"); }
                finally { Time.m_InFixedStep = false; }
                Physics.UpdateContacts();
            }

            Broadcast("Update");
            ResumeCoroutines(false);
            Broadcast("LateUpdate");

            // OnGUI runs once per queued event and not at all in a frame with none; Unity also
            // calls it for its own layout and repaint events every frame.
            while (s_Events.Count > 0)
            {
                Event.current = s_Events.Dequeue();
                Broadcast("OnGUI");
            }
            Event.current = null;

            s_InEndOfFrame = true;
            try { ResumeCoroutines(true); }
            finally { s_InEndOfFrame = false; }

            RunPendingDestroys();
            if (s_PendingLevel != null) LoadPendingLevel();
            Compact();
        }

        /// <summary>Delivers the event to OnGUI in the next frame, with Event.current set.</summary>
        public static void QueueEvent(Event e) => s_Events.Enqueue(e);

        /// <summary>Destroys every object at once (OnDestroy runs) and clears time, scene, coroutines and input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Events.Clear();
            s_PendingLevel = null;
            s_FixedTime = 0;
            Time.m_Time = Time.m_DeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.loadedLevelName = "";
            Application.IsQuitRequested = false;
            Physics.Clear();
            Resources.Clear();
            PlayerPrefs.Clear();
            Event.current = null;
            Input.Clear();
        }
        #endregion

        #region Registry
        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void Register(Component c) => s_Components.Add(c);

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (Component c in s_Components.ToArray()) if (!c.m_Destroyed) yield return c;
        }

        static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void RequestLevel(string name) => s_PendingLevel = name;

        static void LoadPendingLevel()
        {
            string level = s_PendingLevel;
            s_PendingLevel = null;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
            Application.loadedLevelName = level;
            SceneLoader?.Invoke(level);
        }
        #endregion

        #region Messages
        /// <summary>Finds a message method by name (public or not, up the type chain), cached per type.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(flags))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= (m == null ? 1 : 0)) m = mi;
            s_Methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message on a component; exceptions are logged like Unity does. Returns whether the method exists.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogError(ex); }
            return true;
        }

        /// <summary>SendMessage: calls the method on every live component of the object.</summary>
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c.IsLive && FindMethod(c.GetType(), name) != null) { found = true; Call(c, name, arg); }
            return found;
        }

        static void Broadcast(string name)
        {
            foreach (Component c in s_Components.ToArray())
                if (c.m_Started && c.IsLive && FindMethod(c.GetType(), name) != null) Call(c, name);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Component c in s_Components.ToArray())
                {
                    if (c.m_Started || !c.m_Awoken || !c.IsLive) continue;
                    c.m_Started = true;
                    any = true;
                    Call(c, "Start");
                }
                if (!any) break;
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            if (c.IsLive) Call(c, "OnEnable");
        }

        /// <summary>Runs Awake/OnEnable or OnDisable on the tree whose active-in-hierarchy state changed.</summary>
        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (go.m_Destroyed) return;
            if (!active)
            {
                foreach (Coroutine co in s_Coroutines)
                    if (co.m_Owner.m_GameObject == go) co.m_Done = true;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                if (active) AwakeAndEnable(c);
                else if (c.m_Awoken && (!(c is Behaviour b) || b.m_Enabled)) Call(c, "OnDisable");
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) OnActiveChanged(child.m_GameObject, active);
        }
        #endregion

        #region Destroy
        internal static void QueueDestroy(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        static void RunPendingDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) if (!o.m_Destroyed) DestroyNow(o);
            }
        }

        /// <summary>Destroys a GameObject (with its children) or a component at once, running OnDisable and OnDestroy.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (!go.m_IsAsset && go.activeInHierarchy) OnActiveChanged(go, false);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.IsLive && c.m_Awoken) Call(c, "OnDisable");
                End(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) End(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
        }

        /// <summary>Stops the component's coroutines, runs OnDestroy and marks it destroyed.</summary>
        static void End(Component c)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == c) co.m_Done = true;
            if (c.m_Awoken) Call(c, "OnDestroy");
            c.m_Destroyed = true;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                IEnumerator e = co.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex); co.m_Done = true; return; }
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.m_Time + w.m_Seconds;
                if (y is WaitForEndOfFrame && s_InEndOfFrame) co.m_WaitFrame = Time.frameCount + 1;
                return;
            }
        }

        static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= co.m_WaitFrame;
            if (endOfFrame) return false;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine other) return other.m_Done;
            if (Time.frameCount <= co.m_WaitFrame) return false;
            if (w is WaitForSeconds) return Time.m_Time + 1e-5f >= co.m_WaitUntil;
            return true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && IsReady(co, endOfFrame)) Advance(co);
        }
        #endregion
    }
}
