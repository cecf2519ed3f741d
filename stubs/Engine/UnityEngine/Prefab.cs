// Stand-in for Unity's prefab assets and instantiation (engine stand-in; not the real engine): copies object trees and builds prefab assets from JSON, written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Deep copy of object trees (Instantiate) and the JSON prefab format of Resources.</summary>
    internal static class Prefab
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        #region Clone
        /// <summary>Copies a GameObject (or a component's GameObject) with its children and components into the scene, at the original's world place.</summary>
        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("Instantiate: the original is null or not a GameObject/Component");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            MakeLive(root);
            if (root.activeInHierarchy) EngineHost.OnActiveChanged(root, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = dst.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
                CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        static void MakeLive(GameObject go)
        {
            go.m_IsAsset = false;
            EngineHost.Register(go);
            foreach (Component c in go.m_Components) EngineHost.Register(c);
            foreach (Transform child in go.transform.m_Children) MakeLive(child.gameObject);
        }

        /// <summary>Copies the fields (collections and [Serializable] objects deeply; delegates and other objects not), remapping references into the copied tree.</summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            // Every instance field is copied here, including private ones without SerializeField,
            // along with dictionaries and other collections; Unity's Instantiate copies only the
            // fields its serializer keeps, so in a Unity clone the others keep their initial
            // values.
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (TryCopy(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
                }
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            // A null stays null in the copy; Unity's serializer gives a clone an empty array or
            // list, or a new object, for a null serialized field of those kinds.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            if (v is Delegate) return false;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            Type type = v.GetType();
            if (v is IDictionary d && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in d) if (TryCopy(e.Value, map, out object x)) copy[e.Key] = x;
                result = copy;
                return true;
            }
            if (v is IList l && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in l) copy.Add(TryCopy(e, map, out object x) ? x : null);
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
        #endregion

        #region JSON prefabs
        /// <summary>True when the JSON document is a prefab (top-level object with "components" or "children").</summary>
        internal static bool IsPrefab(JsonElement e) =>
            e.ValueKind == JsonValueKind.Object && (e.TryGetProperty("components", out _) || e.TryGetProperty("children", out _));

        /// <summary>Builds a prefab asset (not in the scene) from its JSON tree; fields are set after the whole tree exists.</summary>
        internal static GameObject Build(JsonElement e, string defaultName)
        {
            List<(Component, JsonElement)> pending = new List<(Component, JsonElement)>();
            GameObject root = BuildNode(e, defaultName, pending);
            foreach ((Component c, JsonElement fields) in pending)
                foreach (JsonProperty p in fields.EnumerateObject()) SetMember(c, p.Name, p.Value, root);
            return root;
        }

        static GameObject BuildNode(JsonElement e, string defaultName, List<(Component, JsonElement)> pending)
        {
            GameObject go = new GameObject(Str(e, "name") ?? defaultName, true);
            if (Str(e, "tag") != null) go.tag = Str(e, "tag");
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("active", out JsonElement active)) go.m_ActiveSelf = active.GetBoolean();
            if (e.TryGetProperty("position", out JsonElement pos)) go.transform.localPosition = (Vector3)Convert(pos, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out JsonElement rot)) go.transform.localRotation = Quaternion.Euler((Vector3)Convert(rot, typeof(Vector3), null));
            if (e.TryGetProperty("scale", out JsonElement scale)) go.transform.localScale = (Vector3)Convert(scale, typeof(Vector3), null);
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    string typeName = Str(ce, "type");
                    Type t = ResolveType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) throw new InvalidOperationException("Prefab " + defaultName + ": unknown component type " + typeName);
                    Component c = t == typeof(Transform) ? go.transform : go.AddComponent(t);
                    if (ce.TryGetProperty("fields", out JsonElement fields)) pending.Add((c, fields));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement ch in children.EnumerateArray())
                    BuildNode(ch, "GameObject", pending).transform.SetParent(go.transform, false);
            return go;
        }

        static string Str(JsonElement e, string key) =>
            e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        /// <summary>Finds a type by full name, then by simple name, in the loaded assemblies.</summary>
        static Type ResolveType(string name)
        {
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out Type found)) return found;
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in asms)
            {
                found = a.GetType(name);
                if (found != null) break;
            }
            if (found == null)
                foreach (Assembly a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                    found = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                    if (found != null) break;
                }
            if (found != null) s_Types[name] = found;
            return found;
        }

        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                PropertyInfo p = t.GetProperty(name, Fields);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            throw new InvalidOperationException("Prefab field " + name + " not found on " + target.GetType().Name);
        }

        /// <summary>Converts a JSON value to the member type ("@path" strings become objects of the prefab).</summary>
        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = v.GetString();
                if (root == null || path == null || !path.StartsWith("@")) throw new InvalidOperationException("Prefab reference must be \"@path\": " + path);
                Transform t = path.Length == 1 ? root.transform : root.transform.Find(path.Substring(1));
                if (t == null) throw new InvalidOperationException("Prefab reference not found: " + path);
                if (type == typeof(GameObject)) return t.gameObject;
                return t.gameObject.GetComponent(type) ?? throw new InvalidOperationException("Prefab reference " + path + " has no " + type.Name);
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Quaternion))
            {
                float[] f = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                float At(int i, float d) => i < f.Length ? f[i] : d;
                if (type == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (type == typeof(Color)) return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
                return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], et, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, type.GetGenericArguments()[0], root));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(type);
                foreach (JsonProperty p in v.EnumerateObject()) dict[p.Name] = Convert(p.Value, type.GetGenericArguments()[1], root);
                return dict;
            }
            object obj = Activator.CreateInstance(type, true);
            foreach (JsonProperty p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root);
            return obj;
        }
        #endregion
    }
}
