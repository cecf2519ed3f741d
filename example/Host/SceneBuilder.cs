using Bow;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the objects that the Unity scenes would hold and the game's code finds by name: the
    /// start scene, the battle maps and the main scene. Used by the host and by the tests.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// The UI sits this far above the battle, so UI boxes never touch battle boxes.
        /// </summary>
        private static readonly Vector3 UIRootPosition = new Vector3(0f, 10000f, 0f);

        /// <summary>
        /// The start scene: the object with GameStart (its flags set by the caller) and the roots
        /// that start-up code finds by name. Returns the GameStart.
        /// </summary>
        public static GameStart BuildStartScene(bool newPlayer, bool isDebug)
        {
            BuildCommon();
            GameObject go = new GameObject("GameStart");
            go.SetActive(false);
            GameStart start = go.AddComponent<GameStart>();
            start.NewPlayer = newPlayer;
            start.IsDebug = isDebug;
            go.SetActive(true);
            return start;
        }

        /// <summary>
        /// Builds the objects of the level that Application.LoadLevel asked for.
        /// </summary>
        public static void BuildLevel(string name)
        {
            if (name.StartsWith("Battle"))
            {
                BuildBattle();
            }
            else if (name == "MainScene")
            {
                UIRoot();
                Camera cam = NewCamera("MainCamera", null, Vector3.zero, 5f);
                cam.gameObject.tag = "MainCamera";
                NewCamera("EffectCamera", cam.transform, Vector3.zero, 5f);
                NewCamera("FarmerCamera", cam.transform, Vector3.zero, 5f);
                NewCamera("HighLightCamera", cam.transform, Vector3.zero, 5f);
                cam.gameObject.AddComponent<MainCameraScale>();
                new GameObject("EffectRoot");
            }
            Debug.Log("Host: level " + name + " built");
        }

        /// <summary>
        /// UI_Root (with its camera), EffectRoot, EffectCamera and GameCamera.
        /// </summary>
        private static void BuildCommon()
        {
            UIRoot();
            new GameObject("EffectRoot");
            NewCamera("EffectCamera", null, new Vector3(0f, 0f, -5f), 4f);
            NewCamera("GameCamera", null, new Vector3(0f, 0f, -5f), 4f);
        }

        /// <summary>
        /// A battle map: the UI and effect roots, the battle root holding the game camera and the
        /// BattleScenes object (soldiers are placed under this root), and both castles.
        /// </summary>
        private static void BuildBattle()
        {
            Transform uiRoot = UIRoot();
            // The drag area behind the HUD: BattleCameraMove pans when a press hits it through
            // the UI camera. It lies in the UI, so it never meets a bullet.
            GameObject drag = new GameObject("SceneDrag");
            drag.tag = "Scene";
            drag.transform.SetParent(uiRoot, false);
            drag.transform.localPosition = new Vector3(0f, 0f, 100f);
            drag.AddComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1f);

            new GameObject("EffectRoot");
            NewCamera("EffectCamera", null, new Vector3(0f, 0f, -5f), 4f);

            GameObject battle = new GameObject("Battle");
            Camera gameCamera = NewCamera("GameCamera", battle.transform, new Vector3(0f, 0f, -5f), 4f);
            gameCamera.gameObject.AddComponent<SetBattleCameraSize>();

            BuildCastle("CastleSelf", battle.transform, -1f);
            BuildCastle("CastleEnemy", battle.transform, 1f);

            GameObject scenes = new GameObject("BattleScenes");
            scenes.transform.SetParent(battle.transform, false);
            scenes.AddComponent<Bow.Scene.BattleScenes>();
        }

        /// <summary>
        /// A castle at the origin, mirrored by its x scale (-1 for the left, own castle); its wall
        /// box lies just past the soldiers' spawn x, where the attack state expects it. Its guard
        /// slots carry the lock script.
        /// </summary>
        private static void BuildCastle(string name, Transform parent, float side)
        {
            GameObject castle = new GameObject(name);
            castle.transform.SetParent(parent, false);
            castle.transform.localScale = new Vector3(side, 1f, 1f);
            BoxCollider box = castle.AddComponent<BoxCollider>();
            box.center = new Vector3(11f, 0f, 0f);
            box.size = new Vector3(4f, 10f, 1f);
            castle.AddComponent<Animator>();
            foreach (string child in new[] { "CastleState1", "CastleState2", "CastleState3",
                "BeAttacked/State1", "BeAttacked/State2", "BeAttacked/State3",
                "GuardLock/GuardLock1", "GuardLock/GuardLock2", "GuardLock/GuardLock3" })
            {
                Transform at = castle.transform;
                foreach (string part in child.Split('/'))
                {
                    Transform next = at.Find(part);
                    if (next == null)
                    {
                        next = new GameObject(part).transform;
                        next.SetParent(at, false);
                    }
                    at = next;
                }
            }
            castle.transform.Find("CastleState2").gameObject.SetActive(false);
            castle.transform.Find("CastleState3").gameObject.SetActive(false);
            foreach (Transform state in castle.transform.Find("BeAttacked"))
            {
                state.gameObject.SetActive(false);
            }
            foreach (Transform slot in castle.transform.Find("GuardLock"))
            {
                slot.gameObject.AddComponent<GuardLockScript>();
            }
            castle.AddComponent<BattleCastleScript>();
        }

        /// <summary>
        /// UI_Root with its UI camera, away from the battle. As NGUI's root does, it scales the
        /// pixel layout so that the screen's height is 2 units, which a camera of size 1 shows.
        /// </summary>
        private static Transform UIRoot()
        {
            GameObject root = new GameObject("UI_Root");
            root.transform.position = UIRootPosition;
            root.transform.localScale = Vector3.one * (2f / Screen.height);
            Camera cam = NewCamera("Camera", root.transform, new Vector3(0f, 0f, -100f), 1f);
            cam.gameObject.AddComponent<UICamera>();
            return root.transform;
        }

        private static Camera NewCamera(string name, Transform parent, Vector3 localPosition, float size)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            Camera cam = go.AddComponent<Camera>();
            cam.orthographicSize = size;
            return cam;
        }
    }
}
