/*
 * Switches the game between its main scene and other scenes, with a cloud effect covering each
 * change. Callers use the lazily created Instance and must call Init first, which starts with
 * MainScene as current and loads the cloud. TransforSceneByCloud runs a coroutine that closes the
 * cloud, waits, calls SwitchScene and opens it again. SwitchScene clears leftovers of the scene
 * being left, sets music and the game's scene type, then loads the level.
 */
using PublicData;
using System.Collections;
using Bow.Audio;
using Bow.Data;
using Bow.UI;
using Bow.Util;
using LuaFramework;
using UnityEngine;

namespace Bow.Scene {
    public class ScenesManager {
        /// <summary>
        /// Created by Init and emptied whenever a scene other than MainScene is left.
        /// </summary>
        private ScenesData m_scenesData;
        private ScenesType m_currentScenes;
        private SwitchCloudScript m_cloud;
        private static ScenesManager _instance;

        #region 属性
        public ScenesData ScenesData {
            get {
                return m_scenesData;
            }
        }

        public ScenesType CurrentScenes {
            get {
                return m_currentScenes;
            }
        }

        #endregion

        #region 方法
        internal void Init() {
            m_scenesData = new ScenesData();
            m_currentScenes = ScenesType.MainScene;
            AddSwitchAnimator();
        }

        private void AddSwitchAnimator() {
            if (m_cloud == null) {
                GameObject go = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SwitchCloud, AppConfig.EffectRoot, true);
                // Placed at the origin of the effect root and kept inactive until PlayCloud shows
                // it.
                go.transform.localPosition = Vector3.zero;
                go.SetActive(false);
                m_cloud = ObjectUtil.AddComponent<SwitchCloudScript>(go);
            }
        }

        /// <summary>
        /// Needs Init to have run first; a cloud that went with an unloaded scene is loaded again.
        /// </summary>
        internal void PlayCloud(CloudTag tag) {
            AddSwitchAnimator();
            m_cloud.gameObject.SetActive(true);
            m_cloud.Play(tag);
        }

        internal void TransforSceneByCloud(ScenesType scene) {
            Task task = new Task(TransforSceneByCloudTask(scene), true);
        }

        private IEnumerator TransforSceneByCloudTask(ScenesType scene) {
            PlayCloud(CloudTag.Closure);
            // The level changes only after this one-second wait, while the cloud is closed.
            yield return new WaitForSeconds(1);
            SwitchScene(scene);
            PlayCloud(CloudTag.Open);
        }

        internal void SwitchScene(ScenesType scene) {
            // Must run before m_currentScenes is updated, since it checks the scene being left.
            ClearPreScenesData();
            // Any value other than MainScene counts as a fight scene for both music and GameInfo.
            if (scene == ScenesType.MainScene) {
                AudioManager.Instance.PlayBgMusic(AudioName.MainBgMusic, false, true);
                GameManager.Instance.GameInfo.SceneType = SceneType.Main;
            }
            else {
                AudioManager.Instance.PlayBgMusic(AudioName.FightBgMusic, false, true);
                GameManager.Instance.GameInfo.SceneType = SceneType.Fight;
            }

            m_currentScenes = scene;
            // The enum name is used as the level name, so each ScenesType value must match a scene
            // in the build.
            Application.LoadLevel(scene.ToString());
            LuaFramework.Util.ClearMemory();
        }

        private void ClearPreScenesData() {
            // Leaving MainScene clears nothing; leaving any other scene removes the battle UI and
            // empties the scene data.
            if (m_currentScenes != ScenesType.MainScene) {
                GUIManager.Instance.RemoveScene(GUIManager.Instance.BattleUI);
                m_scenesData.Clear();
            }
        }
        #endregion

        #region 单例
        public static ScenesManager Instance {
            get {
                if (_instance == null) {
                    _instance = new ScenesManager();
                }
                return _instance;
            }
        }
        #endregion
    }
}
