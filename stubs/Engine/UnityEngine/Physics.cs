// Stand-in for Unity's physics: Ray, RaycastHit, Physics, Collider, BoxCollider, Collision (engine stand-in; not the real engine), written for this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A half-line from origin along direction.</summary>
    public struct Ray
    {
        public Vector3 origin { get; }
        public Vector3 direction { get; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>What a raycast hit.</summary>
    public struct RaycastHit
    {
        /// <summary>
        /// Unity's RaycastHit also carries point, normal and distance, but this stub's holds only
        /// the collider.
        /// </summary>
        public Collider collider { get; set; }
    }

    /// <summary>Base of colliders (BoxCollider is the only kind).</summary>
    public abstract class Collider : Component
    {
        /// <summary>Disabled colliders take part in no contact or raycast.</summary>
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World-space axis-aligned bounds (min, max).</summary>
        internal abstract void GetBounds(out Vector3 min, out Vector3 max);
    }

    /// <summary>A box collider; its world box is the local box through the object's transform chain.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            Transform t = transform;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = t.TransformPoint(corner);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }
    }

    /// <summary>A contact, as seen by one of the two objects.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
    }

    /// <summary>Raycasts and box contacts over the live BoxColliders.</summary>
    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// With no mask given, this stub tests every layer, unlike Unity, whose default mask leaves
        /// out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, -1);

        /// <summary>Nearest enabled collider on an active object whose box the ray enters (slab test).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.GetBounds(out Vector3 min, out Vector3 max);
                if (HitBox(ray, min, max, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        static bool HitBox(Ray ray, Vector3 min, Vector3 max, out float tHit)
        {
            // Starting tmin at 0 means a ray whose origin is inside a box hits that box at
            // distance 0, unlike Unity, which does not detect colliders that contain the ray's
            // origin.
            float tmin = 0f, tmax = float.MaxValue;
            tHit = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (System.Math.Abs(d) < 1e-8f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            tHit = tmin;
            return true;
        }

        /// <summary>Live colliders whose box overlaps the box min..max in x/y (particle collisions).</summary>
        internal static List<Collider> Overlapping(Vector3 min, Vector3 max)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                c.GetBounds(out Vector3 a, out Vector3 b);
                if (OverlapXY(a, b, min, max)) list.Add(c);
            }
            return list;
        }

        static bool OverlapXY(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1) => a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y;

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Component c in EngineHost.LiveComponents())
                if (c is Collider col && col.enabled && col.IsLive) list.Add(col);
            return list;
        }

        /// <summary>After a fixed step: new x/y overlaps raise OnCollisionEnter (OnTriggerEnter if either is a trigger) on both objects; ended ones OnCollisionExit.</summary>
        internal static void UpdateContacts()
        {
            // This stub compares world axis-aligned bounds in x and y only, needs no Rigidbody and
            // sends no Stay messages, unlike Unity, which tests the 3D shapes, needs a Rigidbody
            // on one side and sends OnCollisionStay or OnTriggerStay every step.
            List<Collider> cols = LiveColliders();
            List<(Vector3, Vector3)> boxes = new List<(Vector3, Vector3)>();
            foreach (Collider c in cols) { c.GetBounds(out Vector3 min, out Vector3 max); boxes.Add((min, max)); }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Transform ti = cols[i].transform, tj = cols[j].transform;
                    if (ti.IsChildOf(tj) || tj.IsChildOf(ti)) continue;
                    if (OverlapXY(boxes[i].Item1, boxes[i].Item2, boxes[j].Item1, boxes[j].Item2)) now.Add((cols[i], cols[j]));
                }
            List<(Collider, Collider)> ended = new List<(Collider, Collider)>();
            foreach (var pair in s_Contacts) if (!now.Contains(pair)) ended.Add(pair);
            foreach (var pair in now)
                if (!s_Contacts.Contains(pair)) { s_Contacts.Add(pair); Notify(pair.Item1, pair.Item2, true); }
            foreach (var pair in ended)
            {
                s_Contacts.Remove(pair);
                Notify(pair.Item1, pair.Item2, false);
            }
        }

        static void Notify(Collider a, Collider b, bool enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string msg = trigger ? (enter ? "OnTriggerEnter" : "OnTriggerExit") : (enter ? "OnCollisionEnter" : "OnCollisionExit");
            SendTo(a, b, msg, trigger);
            SendTo(b, a, msg, trigger);
        }

        static void SendTo(Collider self, Collider other, string msg, bool trigger)
        {
            if (self.m_Destroyed || other.m_Destroyed) return;
            object arg = trigger ? (object)other : new Collision { collider = other };
            EngineHost.Send(self.gameObject, msg, arg);
        }

        internal static void Clear() => s_Contacts.Clear();
    }
}
