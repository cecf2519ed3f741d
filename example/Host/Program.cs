/*
 * Reads the flags into folders, start choices, an update URL and server addresses, points
 * Application's paths at the folders, and makes SceneBuilder.BuildLevel the loader for requested
 * levels. After the start scene is built, the main thread steps the engine frame by frame and
 * sleeps to keep frames on wall-clock time. A background thread only queues lines from standard
 * input, and Run handles them on the main thread between frames. The loop ends when the seconds
 * pass or a quit is requested.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Bow.Data;
using LuaFramework;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Host
{
    /// <summary>
    /// The Unity host's part: settings from the arguments, the start scene, the levels on
    /// LoadLevel, and the frame loop in real time with the log on standard output.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Host [--data DIR] [--content DIR] [--new-player] [--debug] [--update URL]"
            + " [--main HOST:PORT] [--fight HOST:PORT (default: the main one)] [--seconds N]\n"
            + "stdin: click <path> (sends OnClick to the object at that path, e.g. TroopView/Grid/SoldierCreateBtn(Clone)_1),"
            + " tap <path> (presses the pointer on a battle object, e.g. a guard's GuardDelBtn), quit";

        /// <summary>
        /// Runs the game until the given seconds pass or it quits.
        /// </summary>
        public static int Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "bow-data");
            string content = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
            bool newPlayer = false, isDebug = false;
            string fightIp = null;
            int fightPort = 0;
            double seconds = 60;
            for (int i = 0; i < args.Length; i++)
            {
                // The argument after the flag, or null when the flag comes last; each flag that
                // takes a value skips it with i++.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = Path.GetFullPath(value); i++; break;
                    case "--content": content = Path.GetFullPath(value); i++; break;
                    case "--new-player": newPlayer = true; break;
                    case "--debug": isDebug = true; break;
                    case "--update": AppConst.UpdateMode = true; AppConst.WebUrl = value; i++; break;
                    // The address is split at its last colon, so "localhost:9000" gives host
                    // "localhost" and port 9000.
                    case "--main": AppConst.SocketAddress = HostOf(value); AppConst.SocketPort = Port(value); i++; break;
                    case "--fight": fightIp = HostOf(value); fightPort = Port(value); i++; break;
                    case "--seconds": seconds = double.Parse(value); i++; break;
                    // Any unknown argument, a stray value included, prints the usage to standard
                    // error and ends with exit code 2 before anything starts.
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            // Filled in only after parsing, so --main counts wherever it appears on the line.
            if (fightIp == null)
            {
                fightIp = AppConst.SocketAddress;
                fightPort = AppConst.SocketPort;
            }
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            Application.streamingAssetsPath = content;
            // EngineHost calls this at the end of the frame in which a level is requested, after
            // every root object not kept across loads is destroyed.
            EngineHost.SceneLoader = SceneBuilder.BuildLevel;

            ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
            // Console.ReadLine blocks, so reading runs on a background thread that doesn't keep
            // the process alive; the concurrent queue is all it shares with the frame loop.
            Thread reader = new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Enqueue(line); });
            reader.IsBackground = true;
            reader.Start();

            SceneBuilder.BuildStartScene(newPlayer, isDebug);
            // ConfigManager.Instance is null until game code creates it, so the fight address is
            // written once, on the first frame after it exists.
            bool fightSet = false;
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (clock.Elapsed.TotalSeconds < seconds && !Application.IsQuitRequested)
            {
                // Read every frame so a rate set by the game takes effect; with none set, 45
                // frames a second gives 1/45 ≈ 0.0222 s per frame.
                float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 45);
                EngineHost.Step(frame);
                if (!fightSet && ConfigManager.Instance != null)
                {
                    ConfigManager.Instance.FightIp = fightIp;
                    ConfigManager.Instance.FightPort = fightPort;
                    fightSet = true;
                }
                while (commands.TryDequeue(out string command))
                {
                    Run(command.Trim());
                }
                // next is the ideal end of this frame, summed from the start, so a late frame gets
                // no sleep and later frames catch up. E.g. after 3 frames next is 0.0667; at
                // 0.0500 s on the clock the loop sleeps 0.0167 s.
                next += frame;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            Debug.Log("Host: stopped after " + clock.Elapsed.TotalSeconds.ToString("0.0") + " s");
            return 0;
        }

        /// <summary>
        /// One line typed on standard input.
        /// </summary>
        private static void Run(string command)
        {
            if (command == "quit")
            {
                Application.Quit();
            }
            else if (command.StartsWith("click "))
            {
                GameObject go = Find(command.Substring(6));
                // As NGUI does, a click reaches no object whose collider is turned off.
                Collider box = go?.GetComponent<Collider>();
                // An object with no collider still takes the click; only a disabled collider stops
                // it.
                if (go != null && (box == null || box.enabled))
                {
                    go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (command.StartsWith("tap "))
            {
                GameObject go = Find(command.Substring(4));
                if (go != null)
                {
                    Tap(go);
                }
            }
            else if (command.Length > 0)
            {
                // Any other non-empty line prints the usage to the log; blank lines are ignored.
                Debug.Log("Host: " + Usage);
            }
        }

        /// <summary>
        /// The object at the path, or null with a line in the log.
        /// </summary>
        private static GameObject Find(string path)
        {
            // GameObject.Find returns only objects active in the hierarchy, so an inactive object
            // is reported as missing.
            GameObject go = GameObject.Find(path.Trim());
            if (go == null)
            {
                Debug.Log("Host: no object " + path.Trim());
            }
            return go;
        }

        /// <summary>
        /// Unity's pointer pressed on a battle object: the pointer stands where the game camera
        /// shows the object's box, and OnMouseDown goes to the object and, for a child collider
        /// such as a guard's remove button, to the soldier whose body holds it.
        /// </summary>
        private static void Tap(GameObject go)
        {
            BoxCollider box = go.GetComponent<BoxCollider>();
            // The box centre in world space when a BoxCollider exists, else the object's pivot.
            Vector3 at = box != null ? go.transform.TransformPoint(box.center) : go.transform.position;
            // OnMouseDown handlers that read the pointer see the screen point where the game
            // camera shows the object.
            Input.mousePosition = Bow.Util.AppConfig.GameCamera.camera.WorldToScreenPoint(at);
            go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            // The search starts at the parent and stops at the first ancestor with a
            // SoldierContext, so at most one more OnMouseDown is sent.
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<Bow.Solider.SoldierContext>() != null)
                {
                    t.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                    break;
                }
            }
        }

        private static string HostOf(string address) => address.Substring(0, address.LastIndexOf(':'));

        private static int Port(string address) => int.Parse(address.Substring(address.LastIndexOf(':') + 1));
    }
}
