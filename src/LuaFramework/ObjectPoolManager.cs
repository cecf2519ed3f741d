using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Makes copies of the prefabs under Resources "Prefabs/" and keeps returned copies (inactive)
    /// for reuse, per prefab name.
    /// </summary>
    public class ObjectPoolManager
    {
        #region Field
        private static ObjectPoolManager m_instance;
        /// <summary>Returned copies per prefab name.</summary>
        private Dictionary<string, List<GameObject>> m_pool = new Dictionary<string, List<GameObject>>();
        /// <summary>Prefab name of each copy this pool made.</summary>
        private Dictionary<GameObject, string> m_prefabNames = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);
        #endregion

        /// <summary>
        /// The one pool.
        /// </summary>
        public static ObjectPoolManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ObjectPoolManager();
                }
                return m_instance;
            }
        }

        #region 主体功能
        /// <summary>
        /// A copy of Resources "Prefabs/" + name, active, as a child of parent: a returned copy
        /// when there is one, else a new one. With resetTransform the copy's local position,
        /// rotation and scale are reset; otherwise it keeps its local values (a new copy those of
        /// the prefab, a reused one those it had).
        /// </summary>
        public GameObject LoadObjectByName(string name, Transform parent, bool resetTransform = false)
        {
            GameObject go = TakeFromPool(name);
            if (go == null)
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/" + name);
                if (prefab == null)
                {
                    Debug.LogError("ObjectPoolManager: no prefab Prefabs/" + name);
                    return null;
                }
                DropDestroyed();
                go = (GameObject)Object.Instantiate(prefab);
                m_prefabNames[go] = name;
            }

            Transform trans = go.transform;
            Vector3 position = trans.localPosition;
            Quaternion rotation = trans.localRotation;
            Vector3 scale = trans.localScale;
            trans.parent = parent;
            if (resetTransform)
            {
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
            }
            else
            {
                trans.localPosition = position;
                trans.localRotation = rotation;
                trans.localScale = scale;
            }
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Returns a copy to the pool: it is deactivated and kept for the next load of its
        /// prefab. With destroy, or for an object this pool did not make, it is destroyed instead.
        /// </summary>
        public void PoolDestroy(GameObject go, bool destroy = false)
        {
            if (go == null)
            {
                return;
            }
            string name;
            if (destroy || !m_prefabNames.TryGetValue(go, out name))
            {
                m_prefabNames.Remove(go);
                Object.Destroy(go);
                return;
            }
            go.SetActive(false);
            List<GameObject> list;
            if (!m_pool.TryGetValue(name, out list))
            {
                list = new List<GameObject>();
                m_pool.Add(name, list);
            }
            if (!list.Contains(go))
            {
                list.Add(go);
            }
        }

        /// <summary>
        /// The first GameObject named name anywhere below root (depth first), or null.
        /// </summary>
        public GameObject GetChildByName(GameObject root, string name)
        {
            Transform trans = root.transform;
            for (int i = 0; i < trans.childCount; i++)
            {
                GameObject child = trans.GetChild(i).gameObject;
                if (child.name == name)
                {
                    return child;
                }
                GameObject found = GetChildByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// A returned copy of the prefab that still exists (copies destroyed with their parent
        /// are dropped), or null.
        /// </summary>
        private GameObject TakeFromPool(string name)
        {
            List<GameObject> list;
            if (!m_pool.TryGetValue(name, out list))
            {
                return null;
            }
            while (list.Count > 0)
            {
                GameObject go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (go != null)
                {
                    return go;
                }
                m_prefabNames.Remove(go);
            }
            return null;
        }

        /// <summary>
        /// Forgets copies destroyed outside the pool (with their parent, a scene change).
        /// </summary>
        private void DropDestroyed()
        {
            List<GameObject> dead = new List<GameObject>();
            foreach (GameObject go in m_prefabNames.Keys)
            {
                if (go == null)
                {
                    dead.Add(go);
                }
            }
            foreach (GameObject go in dead)
            {
                m_prefabNames.Remove(go);
            }
        }
    }
}
