/*
 * Drives one battle soldier as a state machine and serves as the target others hit through IEnemy.
 * SetSoldierInfo resets a pooled object for a new life. After that, Idle, Walk, Attack, Die and
 * Cheer each set CurrentAction, the speed and the animation time scale, stop the attack loop where
 * needed, and hand off to the matching SoldierState. FixedUpdate moves the soldier while it walks.
 * In new-player mode, collisions choose targets, queue soldiers behind one another and start
 * attacks. Dot applies damage. Die cleans up, plays the death state and, in new-player mode,
 * releases blocked soldiers and awards anger or gold.
 */
using System;
using System.Collections.Generic;
using Bow.Animations;
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using Bow.Util;
using LuaFramework;
using ProtoBuf;
using PublicData.Player;
using UnityEngine;
using Bow.Scripts.Data;

namespace Bow.Solider
{
    /// <summary>
    /// 兵状态上下文
    /// </summary>
	public class SoldierContext : MonoBehaviour,IEnemy 
	{
	    /// <summary>
	    /// FixedUpdate reads this to decide on movement, and collisions read it to decide whether
	    /// to start an attack.
	    /// </summary>
	    public SoldierAction CurrentAction;                     //当前动作

        /// <summary>
        /// Each context owns its own state objects, so state fields such as the attack tasks or the
        /// ghost animation belong to this soldier alone.
        /// </summary>
        public SoldierIdleState SoldierIdleState = new SoldierIdleState();
        public SoldierWalkState SoldierWalkState = new SoldierWalkState();
        public SoldierAttackState SoldierAttackState = new SoldierAttackState();
        public SoldierDieState SoldierDieState = new SoldierDieState();
        public SoldierCheerState SoldierCheerState = new SoldierCheerState();


        /// <summary>
        /// The active state; every action method sets it together with SetContext.
        /// </summary>
        private SoldierState m_soldierState;
        private SkeletonAnimation m_animation;
        private BloodScript m_bloodScript;
        private BattleCamp m_camp;                               //阵营
        private SoldierInfo m_info;                              //士兵信息
        private int m_livingId;                                  //兵唯一Id
        /// <summary>
        /// Units moved per fixed step while walking: Info.Speed / 10000 in Walk, and 0 in Idle,
        /// Attack and Cheer.
        /// </summary>
        private float m_speed = 0f;                              //真实速度
        private int m_currentHp = 0;                             //当前血量
        /// <summary>
        /// The same-camp soldier queued behind this one; it is told to walk when this one dies.
        /// </summary>
        private SoldierContext m_backSoldier;                    
        private ParticleSystem m_attackParticle;                  //攻击特效
        private ParticleSystem m_beAttackParticle;                //被攻击特效 

        public SkeletonAnimation SoldierAnimation
        {
            get { return m_animation; }
        }
        public BattleCamp Camp
        {
            get { return m_camp; }
        }
        public SoldierInfo Info
        {
            get { return m_info; }
        }
        public int LivingId { get { return m_livingId; } }

        /// <summary>
        /// Starts at 1 and is overwritten, in seconds, at the start of each attack effect cycle.
        /// </summary>
        public float EffectDelayTime = 1; //攻击特效延迟时间

        /// <summary>
        /// Current targets: in new-player mode a collision replaces the whole list with a single
        /// enemy or castle, and the attack loops hit every entry.
        /// </summary>
        private List<IEnemy> m_enemyList = new List<IEnemy>();
        public List<IEnemy> EnemyList { get { return m_enemyList; } }
        public ParticleSystem AttackParticle
        {
            get { return m_attackParticle; }
            set { m_attackParticle = value; }
        }

        void Awake()
        {

        }
	    void Start () {
             
	  
	    }
        /// <summary>
        /// Set by Dot on a lethal hit in new-player mode and by Die; Idle, Walk and Attack do
        /// nothing while it is set.
        /// </summary>
        private bool m_diedFlag = false;        //死亡标记


        /// <summary>
        /// Resets a pooled soldier for a new life: clears the death flag, restores full health from
        /// info.Blood, forgets the soldier behind and the targets, returns any leftover attack
        /// effect to the pool, then picks the starting state.
        /// </summary>
        public void SetSoldierInfo(BattleCamp camp, SoldierInfo info, int livingId)
        {
            m_diedFlag = false;
            m_camp = camp;
            m_livingId = livingId;
            m_info = info;
            m_currentHp = info.Blood;
            m_backSoldier = null;
            m_enemyList.Clear();
            
            if (m_attackParticle != null)
            {
                ObjectPoolManager.Instance.PoolDestroy(m_attackParticle.transform.parent.gameObject);
                m_attackParticle = null;
            }

            SetBloodScriptInfo();
            // The animation must be fetched before Idle or Walk below, because both set its
            // timeScale.
            m_animation = GetComponent<SkeletonAnimation>();

            // In new-player mode non-heroes march at once; heroes, and every soldier outside that
            // mode, start idle.
            if (ConfigManager.Instance.IsNewPlayer && m_info.SoldierType != (int) SoldierType.Hero)
            {
                Walk();
            }
            else
            {
                Idle();
            }
           
            // Own-camp soldiers are mirrored: an x of 5 becomes -5 and the x scale turns negative,
            // and the attack effect and bullet code read that sign as facing.
            int direction = m_camp == BattleCamp.Mine ? -1 : 1;
            transform.position = new Vector3(direction * transform.position.x, transform.position.y, transform.position.z);
            // TroopSize is a percentage, so 120 gives a scale of 1.2 (negated on x for the own
            // camp), with z set to 0.
            transform.localScale = new Vector3(direction * info.TroopSize / 100f, (info.TroopSize) / 100f , 0f);
            
            if (info.SoldierType != (int)SoldierType.Hero)
            {
                // With livingId as the sorting order, soldiers with a higher livingId draw over
                // lower ones; heroes sort at 0.
                m_animation.renderer.sortingOrder = livingId;
            }
            else
            {
                m_animation.renderer.sortingOrder = 0;
            }

            // Hides any hit effect left active from the previous life.
            SetBeAttackActive(false);
        }

        /// <summary>
        /// Non-heroes get a BloodScript set up for their Id, type and kind; for a hero, any
        /// existing bar is disabled and dropped.
        /// </summary>
        private void SetBloodScriptInfo()
        {
            if (m_info.SoldierType != (int)SoldierType.Hero)
            {
                m_bloodScript = ObjectUtil.AddComponent<BloodScript>(gameObject);
                m_bloodScript.InitBloodInfo(m_info.Id,m_info.SoldierType,m_info.KindType);
            }
            else if (m_bloodScript != null)
            {
                m_bloodScript.enabled = false;
                m_bloodScript = null;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // All of the collision rules below apply only in new-player mode.
            if (ConfigManager.Instance.IsNewPlayer)
            {
                SoldierContext soldierContext = collision.gameObject.GetComponent<SoldierContext>();
                if (soldierContext != null)
                {
                    if (m_camp == soldierContext.Camp)
                    {
                        if (m_info.SoldierType != (int) SoldierType.Hero &&
                            soldierContext.Info.SoldierType != (int) SoldierType.Hero)
                        {
                            // Of two touching same-camp non-heroes, the lower livingId stays in
                            // front: it records the other as m_backSoldier and, while walking,
                            // gives it its own speed (m_speed 0.4 stores 4000), while the higher
                            // one stops to idle.
                            if (m_livingId < soldierContext.LivingId)
                            {
                                m_backSoldier = soldierContext;

                                if (CurrentAction == SoldierAction.Walk)
                                {
                                    m_backSoldier.Info.Speed = (int) (m_speed*10000);
                                }
                            }
                            else
                            {
                                Idle();
                            }
                        }
                    }
                    else
                    {
                        // An enemy soldier becomes the single target unless this soldier is
                        // already attacking or is a Build, or the other soldier is a hero or
                        // already dead.
                        if (CurrentAction != SoldierAction.Attack && m_info.SoldierType != (int)SoldierType.Build && soldierContext.Info.SoldierType != (int)SoldierType.Hero)
                        {
                            if (!soldierContext.IsDie())
                            {
                                m_enemyList.Clear();
                                m_enemyList.Add(soldierContext);
                                Attack();
                            }
                        }
                       
                    }
                }

                BattleCastleScript battleCastle = collision.gameObject.GetComponent<BattleCastleScript>();
                if (battleCastle != null)
                {
                    // An enemy castle replaces the targets and starts an attack without any check
                    // on the current action.
                    if (battleCastle.CastleInfo.Camp != m_camp)
                    {
                        m_enemyList.Clear();
                        m_enemyList.Add(battleCastle);
                        Attack();
                    }
                }
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            // When a non-hero soldier leaves contact, this non-hero resumes walking, except for a
            // Build losing contact with an enemy, which holds its position.
            if (ConfigManager.Instance.IsNewPlayer && m_info.SoldierType  != (int) SoldierType.Hero)
            {
                SoldierContext soldierContext = collision.gameObject.GetComponent<SoldierContext>();
                
                if (soldierContext != null && soldierContext.Info.SoldierType != (int)SoldierType.Hero)
                {
                    if (!(soldierContext.Camp != m_camp && m_info.SoldierType == (int) SoldierType.Build))
                    {
                        Walk();
                    }  
                }
            }
            
        }

        #region 兵的状态

        //站立
        public void Idle()
        {
            // The attack loop is stopped before the state changes, so no queued swing or damage
            // follows the switch to idle.
            if (!IsDie())
            {
                CurrentAction = SoldierAction.Idle;
                m_speed = 0f;
                m_animation.timeScale = 1f;
                SoldierAttackState.StopAttack();
                m_soldierState = SoldierIdleState;
                m_soldierState.SetContext(this);
                m_soldierState.Idle();
            }
        }

        /// <summary>
        /// Sets current health directly, with no bar update and no death check.
        /// </summary>
        internal void SetCurrentBlood(int blood)
        {
            m_currentHp = blood;
        }

        //速度大于0 站立每10000 速度为0.4  0.5   0.6
        public void Walk()
        {
            if (m_info.SoldierType  == (int)SoldierType.Hero)
            {
                UnityUtils.GetStackTraceModelName();
            }
            if (!IsDie())
            {
                CurrentAction = SoldierAction.Walk;
                // Speed 5000 moves 0.5 units per fixed step, and WalkSpeed 1000 plays the walk
                // animation at its normal rate.
                m_speed = m_info.Speed / 10000f;
                //测试动画速度
                m_animation.timeScale = m_info.WalkSpeed/1000f;
                SoldierAttackState.StopAttack();
                m_soldierState = SoldierWalkState;
                m_soldierState.SetContext(this);
                m_soldierState.Walk();
            }

        }

        /// <summary>
        /// Forces walking with no death check, and leaves the animation at its normal rate instead
        /// of using WalkSpeed.
        /// </summary>
        public void UpdateWalkTest()
        {
            Debug.Log("服务器调用了测试行走协议");
            CurrentAction = SoldierAction.Walk;
            m_speed = m_info.Speed / 10000f;
            m_animation.timeScale = 1f;
            SoldierAttackState.StopAttack();
            m_soldierState = SoldierWalkState;
            m_soldierState.SetContext(this);
            m_soldierState.Walk();

        }

        //攻击
        public void Attack()
        {
            if (!IsDie())
            {
                CurrentAction = SoldierAction.Attack;
                m_speed = 0f;
                // MovieSpeed / 1000 sets the attack animation rate, so 1500 plays it 1.5 times as
                // fast.
                m_animation.timeScale = m_info.MovieSpeed / 1000f;
       
                m_soldierState = SoldierAttackState;
                m_soldierState.SetContext(this);
                m_soldierState.Attack();
            }
          
        }

        /// <summary>
        /// Applies one hit and returns whether the soldier is still alive: health drops by attack
        /// minus Defense, so 100 health hit by 30 against Defense 10 leaves 80.
        /// </summary>
        public bool Dot(int attack)
        {
            bool isLive = true;
            m_currentHp = m_currentHp - (attack - m_info.Defense);
            PlayBeAttackEffect();
            // In new-player mode, health below zero kills here (exactly 0 still counts as alive)
            // and asks BattleScenes to remove the soldier; outside that mode, only the death flag
            // set by Die decides.
            if (ConfigManager.Instance.IsNewPlayer)
            {
                if (m_currentHp < 0)
                {
                    m_diedFlag = true;
                    BattleScenes.Instance.RemoveSoldier(new DieData(m_livingId));
                    isLive = false;
                }
                else
                {
                    m_bloodScript.UpdateBlood(m_currentHp, m_info.Blood);
                    m_bloodScript.CreateUILabel(attack - m_info.Defense, 0);
                }
            }
            else
            {
                if (IsDie())
                {
                    isLive = false;
                }
                else
                {
                    m_bloodScript.UpdateBlood(m_currentHp, m_info.Blood);
                    m_bloodScript.CreateUILabel(attack - m_info.Defense, 0);
                }
            }
            return isLive;
        }

        /// <summary>
        /// The hit effect is loaded once under the soldier at a fixed offset and replayed on every
        /// hit; a BeAttackEffect of "0" shows nothing.
        /// </summary>
        private void PlayBeAttackEffect()
        {
            if (m_info.BeAttackEffect != "0")
            {
                if (m_beAttackParticle == null)
                {
                    GameObject effect = ObjectPoolManager.Instance.LoadObjectByName(m_info.BeAttackEffect, transform);
                    m_beAttackParticle = effect.GetComponent<ParticleSystem>();
                    m_beAttackParticle.transform.localPosition = new Vector3(-1f, 2.94f, 0f);
                }
                SetBeAttackActive(true);
                m_beAttackParticle.Play(true);
            }
        }

        private void SetBeAttackActive(bool active)
        {
            if (m_beAttackParticle != null)
            {
                m_beAttackParticle.gameObject.SetActive(active);
            }
        }


        public bool IsDie()
        {
            return m_diedFlag;
        }

        public void Die(DieData dieData)
        {
            // The attack loop stops first so no further damage is dealt; then the bar is removed,
            // the attack effect hidden and the time scale reset before the die state plays its
            // animation.
            SoldierAttackState.StopAttack();
            m_diedFlag = true;
            m_currentHp = 0;
            DestroyBlood();
            if (m_attackParticle != null)
            {
                m_attackParticle.gameObject.SetActive(false);
            }
            

            m_animation.timeScale = 1f;
            CurrentAction = SoldierAction.Die;
            m_soldierState = SoldierDieState;
            m_soldierState.SetContext(this);
            m_soldierState.Die(dieData);
            if (ConfigManager.Instance.IsNewPlayer)
            {
                SingleFightFunc();
            }
        }

        /// <summary>
        /// Sets the soldier behind and every target walking; an own-camp death then feeds anger
        /// with PowerMax, and an enemy death adds GoldMax gold and refreshes the gold text.
        /// </summary>
        private void SingleFightFunc()
        {
            if (m_backSoldier != null)
            {
                m_backSoldier.Walk();
            }
            for (int i = 0; i < m_enemyList.Count; i++)
            {
                m_enemyList[i].Walk();
            }

            if (m_camp == BattleCamp.Mine)
            {
                GUIManager.Instance.BattleUI.UpdateAnger(m_info.PowerMax,1);
            }
            else
            {
                ScenesManager.Instance.ScenesData.AddGoldNum(m_info.GoldMax);
                GUIManager.Instance.BattleUI.SetGoldNumText();
            }
        }

        internal void Cheer()
        {
            // Stops movement and the attack loop before switching to the cheer state.
            CurrentAction = SoldierAction.Cheer;
            m_speed = 0f;
            m_animation.timeScale = 1f;
            SoldierAttackState.StopAttack();
            m_soldierState = SoldierCheerState;
            m_soldierState.SetContext(this);
            m_soldierState.Cheer();
        }

        #endregion


        //更新兵的血量
        internal void UpdateSoldierBlood(int blood)
        {
            // Raises maximum and current health by the same amount, so Blood 100 at 60 health plus
            // 20 gives 120 and 80; the log fires whenever the two differ, and the label call
            // passes 1 where Dot passes 0.
            m_info.Blood += blood;
            m_currentHp += blood;
            if (m_info.Blood != m_currentHp)
            {
                Debug.Log("m_info.Blood："+m_info.Blood +"  m_currentHp:"+m_currentHp);
            }
            m_bloodScript.UpdateBlood(m_currentHp, m_info.Blood);
            m_bloodScript.CreateUILabel(blood,1);
        }

        internal void UpdateSoldierBuildDamage(int damage)
        {
            // BuildDamage is the bonus EnemyDot adds against targets that yield no SoldierInfo.
            m_info.BuildDamage += damage;
        }


        internal void UpdateSoldierAttack(int attack)
        {
            // Both the base hit and the percentage restraint bonus read Attack.
            m_info.Attack += attack;
        }

        private void FixedUpdate()
        {
            if (CurrentAction == SoldierAction.Walk)
            {
                // Translate runs once per physics step, so the ground covered per second depends
                // on the fixed timestep; the own camp moves right and the enemy moves left.
                transform.Translate((m_camp == BattleCamp.Mine ? Vector3.right : Vector3.left) * m_speed);
            }
        }

        internal void RemoveSoldier()
        {
            // The attack loop is stopped before the object goes back to the pool.
            SoldierAttackState.StopAttack();

            ObjectPoolManager.Instance.PoolDestroy(gameObject);
        }
        /// <summary>
        /// Tweens the soldier over 0.4 seconds to its camp's line, left + offX for the own camp or
        /// right - offX for the enemy, but only when it is farther away than 15 steps of its speed:
        /// at m_speed 0.5 that is 7.5 units, and an idle soldier with speed 0 tweens for any
        /// distance.
        /// </summary>
        internal void SetSoldierToTargetPos(float offX)
        {
            Vector3 targetPos;
            if (m_camp == BattleCamp.Mine)
            {
                targetPos = new Vector3(ConfigManager.Instance.SoldierLeftPosX + offX, transform.position.y, transform.position.z);
            }
            else
            {
                targetPos = new Vector3(ConfigManager.Instance.SoldierRightPosX - offX, transform.position.y, transform.position.z);
            }
            
            if (Math.Abs(targetPos.x - this.transform.position.x) > m_speed*15f)
            {               
                TweenPosition.Begin(gameObject, 0.4f, targetPos);
            }
        }
        /// <summary>
        /// Returns the SoldierInfo only when T is exactly SoldierInfo; asking for any subclass
        /// gives null.
        /// </summary>
        public T GetObject<T>() where T : SoldierInfo, new()
        {
            if (typeof (SoldierInfo) == typeof (T))
            {
                return m_info as T;
            }
            return null;
        }

        internal void DestroyBlood()
        {
            if (m_bloodScript != null)
            {
                m_bloodScript.Destroy();
            }
        }
    }
}
