// Stand-in for Unity's UnityEngine.Renderer, ParticleSystem, Animator and Animation (engine stand-in; not the real engine; nothing is drawn), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Draw settings only; nothing is drawn.</summary>
    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>A particle effect that plays for its duration, not looping (no particles are simulated).</summary>
    public class ParticleSystem : Component
    {
        float m_Elapsed;
        bool m_Playing;

        /// <summary>Play time in seconds (set from the prefab).</summary>
        public float duration = 1f;

        /// <summary>Collision module: while playing, a collider met by the particles' box sends OnParticleCollision(its GameObject) to this object's scripts, once a play (set from the prefab).</summary>
        public bool sendCollisionMessages;

        /// <summary>World size of the box the particles fill around the object (set from the prefab).</summary>
        public Vector3 collisionSize = Vector3.one;

        readonly System.Collections.Generic.HashSet<Collider> m_Hit = new System.Collections.Generic.HashSet<Collider>();

        public bool isPlaying => m_Playing;

        /// <summary>Plays whenever the object becomes active (Unity's default play-on-awake).</summary>
        void OnEnable() => Begin();

        public void Play() => Play(true);

        /// <summary>Starts playing from the beginning (children too when withChildren).</summary>
        public void Play(bool withChildren)
        {
            if (withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.Begin(); }
            else Begin();
        }

        void Begin() { m_Elapsed = 0; m_Playing = true; m_Hit.Clear(); }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            if (withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false; }
            else m_Playing = false;
        }

        void Update()
        {
            if (!m_Playing) return;
            if (sendCollisionMessages)
            {
                Vector3 p = transform.position, half = collisionSize * 0.5f;
                foreach (Collider c in Physics.Overlapping(p - half, p + half))
                    if (!c.transform.IsChildOf(transform) && m_Hit.Add(c)) EngineHost.Send(gameObject, "OnParticleCollision", c.gameObject);
            }
            m_Elapsed += Time.deltaTime;
            if (m_Elapsed >= duration) m_Playing = false;
        }
    }

    /// <summary>State machine player; Play records the state name.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Name of the state last played.</summary>
        public string CurrentState { get; private set; }

        public void Play(string stateName) => CurrentState = stateName;
    }

    /// <summary>Legacy animation component; only its enabled state is used.</summary>
    public class Animation : Behaviour { }
}
