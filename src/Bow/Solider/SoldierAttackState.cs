/*
 * Runs a soldier's repeating attack while SoldierContext has it as the current state, and picks
 * one of three loops by soldier type. Melee and Build soldiers replay the attack animation and
 * restart from Spine's Complete event. Ranged units restart from a timed coroutine that also
 * launches projectiles. Every loop reaches PlayAttackEffectTask, which waits, shows the attack
 * particle and then hits every target in the context's EnemyList through EnemyDot. The loops run
 * until StopAttack unhooks the Complete handler and stops the Task objects, which happens when all
 * targets are dead and whenever the context idles, walks, cheers, dies or is removed.
 */
using System.Collections;
using Bow.Data;
using Bow.Scene;
using Bow.Scripts.Data;
using Bow.Soldier;
using Bow.Util;
using Bow.Audio;
using LuaFramework;
using Spine;
using UnityEngine;

namespace Bow.Solider
{
    public class SoldierAttackState : SoldierState
    {
        public SoldierAttackState()
        {
        }
        private Task m_enemyDotTask;

        /// <summary>
        /// Task running the current PlayAttackEffectTask; each attack cycle replaces it, and
        /// StopAttack stops it.
        /// </summary>
        private Task m_attackTask;
        /// <summary>
        /// Task running CreateBullet for ranged units; CreateBulletAttack creates a new one every
        /// cycle.
        /// </summary>
        private Task m_bulletTask;

        public override void Idle()
        {
           
        }

        public override void Walk()
        {
            
        }

        public override void Attack()
        {
            // The ranged loop is for heroes, SR units of Remote or Siege kind, and the SSR unit
            // with Id 17; because && binds tighter than ||, the Id test applies only to the SSR
            // case.
            if (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.Hero ||
                (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.SR && m_context.Info.KindType == KindType.Remote ||
                (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.SR && m_context.Info.KindType == KindType.Siege ||
                (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.SSR) && m_context.Info.Id == 17)))
            {

                CreateBulletAttack();
            }
            else if (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.Build)
            {
                // Build soldiers use the dragon loop, which also stops an attack particle that is
                // still playing before each swing.
                CreateDragonAttack();
            }
            else
            {
                // Every remaining type and kind uses the loop driven by the animation's Complete
                // event.
                CreateOtherAttack();
            }
        }

        #region 普通攻击

        //循环攻击
        private void CreateOtherAttack()
        {
            // The attack animation plays once without looping; when it ends Spine raises Complete,
            // which calls AttackComplete and starts the next swing.
            m_context.SoldierAnimation.PlayAnimation("attack", false);
            // The handler is taken off before it is added, so one attack follows each pass;
            // StopAttack takes it off, so other animations start no attack.
            m_context.SoldierAnimation.state.Complete -= AttackComplete;
            m_context.SoldierAnimation.state.Complete += AttackComplete;
            // The effect and the damage run alongside the animation rather than waiting for it to
            // end.
            m_attackTask = new Task(PlayAttackEffectTask());
        }
        //特效延迟播放的方法
        private IEnumerator PlayAttackEffectTask()
        {
            // EffectTime is in milliseconds, so 500 waits 0.5 seconds before the sound, the effect
            // and the damage.
            float delayEffectTime = m_context.Info.EffectTime / 1000f;
            m_context.EffectDelayTime = delayEffectTime;
            yield return new WaitForSeconds(delayEffectTime);
         
            AudioManager.Instance.Play(m_context.Info.AttackAudio, true);

            int rever = 0;
            // An AttackEffect of "0" skips the effect entirely, and the damage then follows
            // straight after the sound.
            if (m_context.Info.AttackEffect != "0" && !m_context.IsDie())
            {
                // The effect object is loaded from the pool once and kept on the context, so later
                // swings only reactivate and replay it; SetSoldierInfo returns it to the pool at
                // the start of the next life.
                if (m_context.AttackParticle == null)
                {
                    GameObject attackEffect = ObjectPoolManager.Instance.LoadObjectByName("Effect/" + m_context.Info.AttackEffect,
                        m_context.transform);
                    // Dividing by the soldier's scale cancels the parent's scale and flip: with
                    // the soldier at x scale -1.2, an effect x of 1 becomes about -0.83, which
                    // renders at 1 once parented.
                    attackEffect.transform.localScale = new Vector3(attackEffect.transform.localScale.x / m_context.transform.localScale.x, attackEffect.transform.localScale.y / m_context.transform.localScale.y, 1f);
                    m_context.AttackParticle = attackEffect.transform.FindChild("AttackParticle").GetComponent<ParticleSystem>();
                    m_context.AttackParticle.gameObject.SetActive(false);
                    // The particle stays inactive and stopped until the activation below, so
                    // loading it does not play it early.
                    m_context.AttackParticle.Stop(true);
                    rever = m_context.transform.localScale.x > 0 ? 1 :-1;
                    // The particle's parent is placed at the configured AttackPos in the soldier's
                    // local space.
                    m_context.AttackParticle.transform.parent.localPosition = m_context.Info.AttackPos;
                }
                m_context.AttackParticle.gameObject.SetActive(true);
                rever = m_context.transform.localScale.x > 0 ? 1 : 0;
                // Because the scale flip was divided out above, facing comes from rotation: 180
                // degrees about Y when the soldier's x scale is positive (enemy camp, per
                // SetSoldierInfo), and no turn otherwise.
                m_context.AttackParticle.transform.parent.localRotation = Quaternion.Euler(new Vector3(0f, rever * 180, 0f));
                m_context.AttackParticle.Play(true);
                // Damage lands halfway through the particle's duration, so a 1 second effect calls
                // EnemyDot 0.5 seconds after it starts.
                yield return new WaitForSeconds(m_context.AttackParticle.duration / 2);
            }
            EnemyDot();
        }

        #endregion


        #region 龙攻击

        private void CreateDragonAttack()
        {
            // Stops an attack particle still playing from the previous swing before the next one
            // begins.
            if (m_context.AttackParticle != null && m_context.AttackParticle.isPlaying)
            {
                m_context.AttackParticle.Stop(true);
            }
          
            m_context.SoldierAnimation.PlayAnimation("attack", false);
            m_context.SoldierAnimation.state.Complete -= AttackComplete;
            m_context.SoldierAnimation.state.Complete += AttackComplete;
            m_attackTask = new Task(PlayAttackEffectTask());
        }

        /// <summary>
        /// Complete handler shared by both animation loops: it picks the same loop again by type,
        /// and starts nothing once the soldier is dead.
        /// </summary>
        private void AttackComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            if (!m_context.IsDie())
            {
                if (m_context.Info.SoldierType ==(int) PublicData.Player.SoldierType.Build)
                {
                    CreateDragonAttack();
                }
                else
                {
                    CreateOtherAttack();
                }    
            }
        }
        #endregion

        #region 弹道攻击

        /// <summary>
        /// Starts one ranged cycle: the attack animation plays once, and CreateBullet handles the
        /// timing, the projectiles and the next cycle.
        /// </summary>
        private void CreateBulletAttack()
        {
            //是否需要特效延迟播放
            m_context.SoldierAnimation.PlayAnimation("attack", false);
            m_bulletTask = new Task(CreateBullet());
        }

        private IEnumerator CreateBullet()
        {
            // The effect task still runs, so EnemyList takes damage through EnemyDot just as in
            // the melee loops; the projectiles launched below are a separate step.
            m_attackTask = new Task(PlayAttackEffectTask());
            AttackBullet arrowScript = null;
            var enemyPosX = 0f;
            var enemyType = PublicData.Player.SoldierType.SR;

            // A BulletId of 0 or less fires nothing, but the cycle still repeats below.
            if (m_context.Info.BulletId > 0)
            {
                BulletInfo bullet = DataManager.Instance.GetSoldierBulletInfoById(m_context.Info.BulletId);
                AudioManager.Instance.Play(m_context.Info.AttackAudio, true);
                // ShowDelay is used directly as seconds for the wait.
                yield return new WaitForSeconds(bullet.ShowDelay);
                SoldierContext enemyContext = null;

                // One projectile is fired for each non-null entry in EnemyList.
                for (int i = 0; i < m_context.EnemyList.Count; i++)
                {
                    if (m_context.EnemyList[i] != null)
                    {
                        var arrow = ObjectPoolManager.Instance.LoadObjectByName(bullet.BulletName, AppConfig.EffectRoot);
                        arrowScript = arrow.GetComponent<AttackBullet>();
                        int direction = 0;
                        // Direction is the opposite sign of the x scale: enemy-camp soldiers
                        // (positive scale) fire toward -1, and own-camp soldiers fire toward +1.
                        if (m_context.transform.localScale.x > 0)
                        {
                            direction = -1;
                        }
                        else
                        {
                            direction = 1;
                        }
                        if (m_context.EnemyList[i] is SoldierContext)
                        {
                            enemyContext = (SoldierContext) m_context.EnemyList[i];
                            // A soldier target is aimed at its current x minus a quarter of the
                            // offset BattleScenes returns for its camp, action and speed.
                            float offX = BattleScenes.Instance.GetSkillBallOffX(enemyContext.Camp, enemyContext.CurrentAction,
                                enemyContext.Info.Speed) /4f;
                            enemyPosX = ((SoldierContext)m_context.EnemyList[i]).transform.position.x - offX;
                            enemyType=(PublicData.Player.SoldierType)enemyContext.Info.SoldierType;
                        }
                        else if (m_context.EnemyList[i] is BattleCastleScript)
                        {
                            // A castle target is aimed just beyond SoldierRightPosX on the side
                            // the shot travels to: with SoldierRightPosX 8 and direction -1, x is
                            // -8.5.
                            enemyPosX = direction*(ConfigManager.Instance.SoldierRightPosX + 0.5f);
                            enemyType = PublicData.Player.SoldierType.SR;
                        }
                        // The bullet data is stamped with the firing camp before StartFire reads
                        // it.
                        bullet.Camp = m_context.Camp;
                        arrowScript.StartFire(bullet, direction, m_context.transform.position, enemyPosX, enemyType);
                    }


                }
            }

            float duration = m_context.SoldierAnimation.GetAnimationByName("attack").Duration / m_context.SoldierAnimation.timeScale;

            // AttackSpeed is the gap between cycles in milliseconds, so 1500 waits 1.5 seconds
            // before the next cycle; the loop ends only when StopAttack stops m_bulletTask.
            yield return new WaitForSeconds(m_context.Info.AttackSpeed / 1000f);


            CreateBulletAttack();
           
        }

        #endregion

        private void EnemyDot()
        {
            // isWalk stays true only when every target reports itself dead from Dot, or when the
            // list is empty.
            bool isWalk = true;
            
            int restrainAttack = 0;
            for (int i = 0; i < m_context.EnemyList.Count; i++)
            {
                // Soldier targets yield their SoldierInfo and get the restraint bonus; a target
                // that yields no SoldierInfo gets the attacker's BuildDamage instead.
                SoldierInfo enemyInfo = m_context.EnemyList[i].GetObject<SoldierInfo>();
                if (enemyInfo != null)
                {
                    restrainAttack = (int) GetRestrainAttack(enemyInfo);
                }
                else
                {
                    restrainAttack = m_context.Info.BuildDamage;
                } 
                // Each hit is Attack plus the bonus; Dot returns true while the target survives,
                // and one survivor is enough to keep the attack going.
                if (m_context.EnemyList[i].Dot(m_context.Info.Attack + restrainAttack))
                {
                    isWalk = false;
                }
                
            }

            // With no survivors the attack loop ends; in new-player mode non-hero soldiers then
            // walk on, while the others keep CurrentAction at Attack with no loop running.
            if (isWalk)
            {
                StopAttack();
                if (ConfigManager.Instance.IsNewPlayer && m_context.Info.SoldierType != (int)PublicData.Player.SoldierType.Hero)
                {
                    m_context.Walk();
                }
            }
        }

  
        /// <summary>
        /// 获得额外属性
        /// </summary>
        /// <param name="enemyInfo"></param>
        /// <returns></returns>
        private float GetRestrainAttack(SoldierInfo enemyInfo)
        {
            float attack = 0.0f;
            // Looks up the restraint rows for this soldier's Id and kind; a null list gives no
            // bonus.
            var restrainList = DataManager.Instance.GetSoldierRestrainInfoListByIdAndKindType(m_context.Info.Id, (int)m_context.Info.KindType);
            if (restrainList != null)
            {
                for (int i = 0; i < restrainList.Count; i++)
                {
                    // EffectIDType 1 matches the target's kind and 2 matches its Id; every
                    // matching row adds to the total, so one target can collect several bonuses.
                    if (restrainList[i].EffectIDType == 1)
                    {
                        if (restrainList[i].EffectID == (int)enemyInfo.KindType)
                        {
                            attack += GetRestrainInfoAddCount(restrainList[i].CountType, restrainList[i].AddCount, m_context.Info.Attack);
                        }
                    }
                    else if (restrainList[i].EffectIDType == 2)
                    {
                        if (restrainList[i].EffectID == enemyInfo.Id)
                        {
                            attack += GetRestrainInfoAddCount(restrainList[i].CountType, restrainList[i].AddCount, m_context.Info.Attack);
                        }
                    }
                }
            }
            return attack;
        }

        /// <summary>
        /// countType 1 adds addCount as a flat value; countType 2 reads it as parts per ten
        /// thousand of the attack, so Attack 200 with addCount 1500 adds 30; any other countType
        /// adds 0.
        /// </summary>
        private float GetRestrainInfoAddCount(int countType, float addCount,int soldierAttack)
        {
            float attack = 0.0f;
            if (countType == 1)
            {
                attack = addCount;
            }
            else if (countType == 2)
            {
                attack = soldierAttack * addCount / 10000;
            }
            return attack;
        }

        public override void Dot()
        {

        }

        public override void Die(DieData dieData)
        {
            
        }


        public override void Cheer()
        {
            
        }

        /// <summary>
        /// m_context is checked because the context calls this from Idle, Walk, Cheer and Die even
        /// when Attack has never run, and in that case SetContext was never called on this state.
        /// </summary>
        internal void StopAttack()
        {
            if (m_context != null)
            {
                m_context.SoldierAnimation.state.Complete -= AttackComplete;
            }
            // Stopping and clearing the tasks ends the ranged loop as well, because a stopped
            // CreateBullet never reaches its next cycle.
            if (m_bulletTask != null)
            {
                m_bulletTask.Stop();
                m_bulletTask = null;
            }
            if (m_attackTask != null)
            {
                m_attackTask.Stop();
                m_attackTask = null;
            }
            if (m_enemyDotTask != null)
            {
                m_enemyDotTask.Stop();
                m_enemyDotTask = null;
            }
        }
	}
}
