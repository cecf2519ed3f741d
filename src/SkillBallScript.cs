/*
 * Runs one pooled skill ball. In new-player mode, each particle collision passes the stored attack
 * to the stored soldier's Dot. Once the particles stop playing, the ball's parent returns to the
 * pool.
 */
using UnityEngine;
using Bow.Data;
using Bow.Util;
using LuaFramework;
using Bow.Solider;
using PublicData.Player;

public class SkillBallScript : MonoBehaviour
{
    private ParticleSystem m_particle;
    /// <summary>
    /// BattleScenes.GetSkillBallOffX divides this by the fixed time step to lead walking targets.
    /// </summary>
    public static int BALLDROPPED_TIME = 2;
    private SoldierContext m_soldier;
    private int m_attackNum;
    void Start()
    {
        m_particle = transform.GetComponent<ParticleSystem>();
	}

    public void SetAttackObjectInfo(SoldierContext soldier, int attack)
    {
        m_soldier = soldier;
        m_attackNum = attack;
    }

    void OnParticleCollision(GameObject other)
    {
        if (ConfigManager.Instance.IsNewPlayer && m_soldier != null)
        {
            m_soldier.Dot(m_attackNum);
        }
    }

    void Update()
    {
        if (!m_particle.isPlaying)
        {
            ObjectPoolManager.Instance.PoolDestroy(transform.parent.gameObject, false);           
        }
    }
}
