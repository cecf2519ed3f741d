using UnityEngine;

/// <summary>
/// Returns a finished one-shot particle effect's parent to the pool.
/// </summary>
public class SkillDispearScript : MonoBehaviour
{
    private ParticleSystem m_particle;

    // Use this for initialization
    void Start ()
    {
        m_particle = transform.GetComponent<ParticleSystem>();
    }
	
	// Update is called once per frame
    void Update()
    {
        // This check runs every frame, so the parent goes back to the pool on the first frame the
        // particle system is not playing.
        if (!m_particle.isPlaying)
        {
            LuaFramework.ObjectPoolManager.Instance.PoolDestroy(transform.parent.gameObject, false);
        }
    }
}
