/*
 * Drives one battle castle's reaction to damage, tracking hit points and swapping pooled and child
 * visual objects to show health stages. Start caches the animator, the pooled alert and the child
 * state objects. UpdateCastleInfo then sets the hit points and fills the guard lock list, so both
 * must run before the first Dot. Each Dot plays a hit particle effect that is loaded on first use,
 * updates the battle UI blood bar and picks a visual stage from the remaining fraction of hit
 * points. For new players, the hit that takes the castle to zero or below ends the battle:
 * soldiers idle or cheer, and the result screen opens three seconds later.
 */
using UnityEngine;
using System.Collections;
using Bow.Solider;
using LuaFramework;
using Bow.UI;
using Bow.Scene;
using System.Collections.Generic;
using Bow.Data;
using Bow.Util;

public class BattleCastleScript : MonoBehaviour, IEnemy
{
    // 目前只有待机动画会抖动
    private Animator m_attackAnimator;
    /// <summary>
    /// Pooled alert under the UI root, shown only for the player's own castle at low health;
    /// HideAlert returns it to the pool.
    /// </summary>
    private GameObject m_alert;

    #region 城堡血量状态
    /// <summary>敌方城堡前景动画对象</summary>
    private GameObject m_castleState1;
    /// <summary>敌方城堡中景动画对象</summary>
    private GameObject m_castleState2;
    /// <summary>敌方城堡破损动画对象</summary>
    private GameObject m_castleState3;
    #endregion

    #region 城堡被攻击效果
    /// <summary>被攻击血量状态对象</summary>
    private GameObject m_beAttackState1;
    /// <summary>被攻击血量状态对象</summary>
    private GameObject m_beAttackState2;
    /// <summary>被攻击血量状态对象</summary>
    private GameObject m_beAttackState3;
    #endregion

    #region 护卫锁
    /// <summary>
    /// Holds the GuardLock1 to GuardLock3 children in that order; Dot indexes positions 0 to 2 when
    /// the castle falls, so UpdateCastleInfo must have filled it first.
    /// </summary>
    private List<GameObject> m_guardLockList;
    #endregion

    #region 城堡被击中效果
    private float m_currentHp;
    private float m_totalHp;
    private ParticleSystem m_beAttackEffect;
    private Transform m_beAttackDust;
    /// <summary>
    /// Pooled prefab name for the hit effect, chosen by map in UpdateCastleInfo and used the first
    /// time the effect is loaded.
    /// </summary>
    private string m_beAttackName = string.Empty;
    #endregion

    private CastleInfo m_info;

    /// <summary>能冒的血滴数量</summary>
    private int m_bloodCount = 0;

    public float CurrentHp
    {
        get
        {
            return m_currentHp;
        }
        set
        {
            m_currentHp = value;
        }
    }

    public CastleInfo CastleInfo
    {
        get
        {
            return m_info;
        }
    }

    void Awake()
    {
        m_guardLockList = new List<GameObject>();
    }

    // Use this for initialization
    void Start()
    {
        m_attackAnimator = transform.GetComponent<Animator>();
        m_alert = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.CastleAlert, AppConfig.UIRoot, false);
        m_alert.transform.localPosition = Vector3.zero;
        m_alert.SetActive(false);

        #region 城堡血量状态
        m_castleState1 = transform.FindChild("CastleState1").gameObject;
        m_castleState2 = transform.FindChild("CastleState2").gameObject;
        m_castleState3 = transform.FindChild("CastleState3").gameObject;
        #endregion

        #region 城堡被攻击状态
        m_beAttackState1 = transform.FindChild("BeAttacked/State1").gameObject;
        m_beAttackState2 = transform.FindChild("BeAttacked/State2").gameObject;
        m_beAttackState3 = transform.FindChild("BeAttacked/State3").gameObject;
        #endregion
    }

    /// <summary>
    /// 更新城堡数据
    /// </summary>
    /// <param name="info"></param>
    internal void UpdateCastleInfo(CastleInfo info)
    {
        m_info = info;
        // Current and total both start at the configured blood, so Dot's stage thresholds are
        // fractions of this starting value.
        m_totalHp = m_currentHp = info.Blood;

        // 护卫锁
        int guardCount = ScenesManager.Instance.ScenesData.GetGuardPosCount(m_info.Camp);
        // Example: with 2 guard positions for this camp, locks 1 and 2 are hidden and lock 3 is
        // shown, since only positions past the count stay locked.
        for (int i = 1; i <= 3; i++)
        {
            GameObject lockObj = transform.FindChild("GuardLock/GuardLock" + i).gameObject;
            if (i <= guardCount)
            {
                lockObj.SetActive(false);
            }
            else
            {
                lockObj.SetActive(true);
            }
            // Entries are appended to the list, not replaced.
            m_guardLockList.Add(lockObj);
        }

        m_beAttackName = (m_info.MapId == (int)ScenesType.Battle3) ? PrefabsName.CastleBeAttackName2 : PrefabsName.CastleBeAttackName1;
    }

    public T GetObject<T>() where T : SoldierInfo, new()
    {
        // Castles carry no soldier info, so this returns null for every T.
        return null;
    }

    /// <summary>
    /// 城堡受到攻击
    /// </summary>
    public bool Dot(int attack)
    {
        // The effect plays before damage is applied, including on hits that land when the castle
        // is already at zero or below.
        ShowCastleBeAttackEffect();

        bool alive = true;
        m_currentHp -= attack;

        #region 更新城堡血条
        GUIManager.Instance.BattleUI.UpdateCastleBlood(m_currentHp, m_totalHp, m_info.Camp);
        #endregion

        #region 更新血量视图状态
        // Stages compare against the starting total. With 1000 total, a drop to 500 takes the 60%
        // branch, 250 takes the 30% branch, and 700 changes nothing. Branches only switch objects
        // on, or off where listed, so objects set by an earlier stage stay as they were.
        if (m_currentHp <= 0)
        {
            m_beAttackState1.SetActive(false);
            m_beAttackState2.SetActive(false);
            m_beAttackState3.SetActive(true);
            m_castleState2.SetActive(false);
            m_castleState3.SetActive(true);

            // Clears all three guard locks once the castle is down.
            for (int i = 0; i < 3; i++)
            {
                m_guardLockList[i].SetActive(false);
            }
        }
        else if (m_currentHp <= m_totalHp * 0.3f)
        {
            m_attackAnimator.enabled = false;
            m_beAttackState2.SetActive(true);
            m_castleState1.SetActive(false);
            m_castleState2.SetActive(true);
            // The low-health alert is raised only for the player's own camp.
            if (m_info.Camp == BattleCamp.Self)
            {
                m_alert.SetActive(true);
            }
        }
        else if (m_currentHp <= m_totalHp * 0.6f)
        {
            m_attackAnimator.enabled = true;
            m_beAttackState1.SetActive(true);
            m_castleState1.SetActive(true);
        }
        #endregion

        //单人战役逻辑: only the hit that brings the castle down ends the battle.
        if(ConfigManager.Instance.IsNewPlayer && m_currentHp <= 0 && m_currentHp + attack > 0)
        {
            // Example: at 50 hp, an attack of 80 leaves -30, and -30 + 80 is 50, so this runs. A
            // next hit of 80 gives -110, and -110 + 80 is -30, so it does not run again.
            SingleFightOver();
        }

        return alive;
    }

    /// <summary>
    /// 城堡受伤掉渣动画
    /// </summary>
    private void ShowCastleBeAttackEffect()
    {
        // 加载受伤粒子特效
        if (m_beAttackEffect == null)
        {
            // Loaded once, on the first hit, as a child of the castle and cached; later hits reuse
            // it.
            GameObject effectObj = ObjectPoolManager.Instance.LoadObjectByName(m_beAttackName, transform, true);
            effectObj.transform.localScale = Vector3.one;
            // Sets the world position; the x offset is multiplied by the castle's x scale, so a
            // castle flipped with a negative scale gets its effect on the opposite side.
            effectObj.transform.position = new Vector3(transform.localScale.x * 8.73f, -2.13f, 0f);
            m_beAttackEffect = effectObj.GetComponent<ParticleSystem>();
            m_beAttackDust = effectObj.transform.FindChild("BeAttack_Dust");
        }

        // The dust child is moved before each play, so repeated hits vary.
        SetDustRandomPos();
        m_beAttackEffect.Play(true);
    }

    /// <summary>
    /// 设置随机位置
    /// </summary>
    private void SetDustRandomPos()
    {
        // The index comes from RandomUtility.Range over 0 and the length of the configured dust
        // positions, and picks one of those positions.
        int index = RandomUtility.Range(0, ConfigManager.Instance.CastleDustPosVec.Length);
        m_beAttackDust.localPosition = ConfigManager.Instance.CastleDustPosVec[index];
    }
    
    internal void HideAlert()
    {
        m_alert.SetActive(false);
        // Hidden first, then handed back to the pool.
        ObjectPoolManager.Instance.PoolDestroy(m_alert, false);
    }

    public void Walk()
    {
    }
    
    void Update()
    {
    }

    /// <summary>
    /// 单人战斗结果
    /// </summary>
    private void SingleFightOver()
    {
        GUIManager.Instance.BattleUI.StopFightTime();
        BattleScenes.Instance.HideCastleAlert();
        // Adds the negative of BattleGold, taking the battle's gold back out of the running total.
        ScenesManager.Instance.ScenesData.AddGoldNum(ScenesManager.Instance.ScenesData.BattleGold * -1);
        // This castle falling means its own camp lost: an enemy castle makes enemy soldiers idle
        // and own soldiers cheer, and the player's castle does the reverse.
        bool isEnemyLose = m_info.Camp == BattleCamp.Enemy;
        BattleCamp idleCamp = isEnemyLose ? BattleCamp.Enemy : BattleCamp.Self;
        List<SoldierContext> idleSoldierList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1, idleCamp);
        if (idleSoldierList != null)
        {
            for (int i = 0; i < idleSoldierList.Count; i++)
            {
                idleSoldierList[i].Idle();
            }
        }

        BattleCamp cheerCamp = isEnemyLose ? BattleCamp.Self : BattleCamp.Enemy;
        List<SoldierContext> cheerSoldierList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1, cheerCamp);
        if (cheerSoldierList != null)
        {
            for (int i = 0; i < cheerSoldierList.Count; i++)
            {
                cheerSoldierList[i].Cheer();
            }
        }

        Task task = new Task(ShowResultTask(), true);
    }

    IEnumerator ShowResultTask()
    {
        // Waits three seconds after the idle and cheer calls before showing the result UI.
        yield return new WaitForSeconds(3f);

        GUIManager.Instance.ResultUI.Show();
    }
}
