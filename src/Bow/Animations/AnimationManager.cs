/*
 * Lazily created singleton that plays pooled effect objects. PlayAnimation picks a parent root
 * from the AnimationType and loads the named object from the object pool under it. It then starts
 * a Task that returns the object to the pool after delTime seconds and afterwards calls the
 * optional callback. The object is handed back to the caller at once, so the caller can position
 * it while the timer runs.
 */
using LuaFramework;
using Bow.Util;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Bow.Animations
{  

    public class AnimationManager
    {
        public delegate void AnimationOverCallback();

        Dictionary<string, GameObject> m_animationDic;
        static AnimationManager _instance;
        private AnimationManager()
        {
            m_animationDic = new Dictionary<string, GameObject>();
        }

        internal GameObject PlayAnimation(AnimationType type, string name, float delTime = 2,AnimationOverCallback callback = null)
        {
            Transform parent = null;
            GameObject animation = null;


            // UI and UIParticle share the UI root; any other type besides Particle leaves parent
            // null, and that null is passed to the pool load.
            if (type == AnimationType.UI || type == AnimationType.UIParticle)
            { 
                parent = AppConfig.UIRoot; 
            }
            else if (type == AnimationType.Particle)
            {
                parent = AppConfig.EffectRoot; 
            }

            animation = GetAnimation(name, parent);

            Task task = new Task(RunAnimationTask(delTime, animation, callback), true);
            return animation;
        }

        

        /// <summary>
        /// 根据name 从对象池中获取对应的动画
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        GameObject GetAnimation(string name, Transform parent)
        {
            GameObject ani = null;
            ani = ObjectPoolManager.Instance.LoadObjectByName(name, parent, true);
            return ani;
        }

         
        /// <summary>
        /// With the default delTime of 2, an effect stays out for 2 seconds before it is pooled.
        /// </summary>
        IEnumerator RunAnimationTask(float delTime, GameObject animation, AnimationOverCallback callback)
        {
            yield return new WaitForSeconds(delTime);
            // The callback runs only after the object is back in the pool, so it should not expect
            // that object to still be showing.
            ObjectPoolManager.Instance.PoolDestroy(animation, false);
            animation = null;
            if (callback != null)
            {
                callback();
            }
        }

        public static AnimationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AnimationManager();
                }
                return _instance;
            }
        }
    }
}
