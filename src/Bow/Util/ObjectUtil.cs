using UnityEngine;

namespace Bow.Util
{
    /// <summary>
    /// Helpers for game objects.
    /// </summary>
    public static class ObjectUtil
    {
        /// <summary>
        /// The object's component of type T, added only when it has none yet (pooled objects come
        /// back with the components they had).
        /// </summary>
        public static T AddComponent<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }
    }
}
