/*
 * Plays a soldier's death and removes the soldier once the animations finish. Heroes are removed
 * at once. Other soldiers play a ghost animation above the body alongside the one-shot "death"
 * animation, and PlayAnimationComplete removes the soldier once both are over. An enemy death also
 * spawns gold or box pickups on the UI according to DieData. An own-camp death spawns an anger
 * effect when the battle UI's SkillCount is above 0 and DieData carries anger.
 */
using Bow.Animations;
using Bow.Data;
using Bow.UI;
using Bow.Util;
using LuaFramework;
using Spine;
using UnityEngine;

namespace Bow.Solider
{
    /// <summary>
    /// Die状态
    /// </summary>
    public class SoldierDieState : SoldierState
	{
        public SoldierDieState()
        {

        }

        /// <summary>
        /// Created on the first death and reused on later deaths for as long as the reference is
        /// kept.
        /// </summary>
        private SkeletonAnimation m_ghostAnimation;

        public override void Idle()
        {
           
        }

        public override void Walk()
        {
           
        }

        public override void Attack()
        {
           
        }

        public override void Dot()
        {
           
        }


        public override void Die(DieData dieData)
        {
            if (m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.Hero)
            {
                m_context.RemoveSoldier();
            }
            else
            {
                PlayGhostAnimation();
                m_context.SoldierAnimation.PlayAnimation("death", false);
                // Subscribed on every death and taken off again in PlayAnimationComplete.
                m_context.SoldierAnimation.state.Complete += PlayAnimationComplete;

                //金币或箱子播放动画
                if (m_context.Camp == BattleCamp.Enemy)
                {
                    if (dieData.Gold > 0)
                    {
                        PlayCollectGoods(GoodsType.Gold);
                    }
                    if (dieData.Box > 0)
                    {
                        PlayCollectGoods(GoodsType.Database);
                    }
                }
                else
                {
                    if (GUIManager.Instance.BattleUI.uiModel.SkillCount > 0 && dieData.Anger > 0)
                    {
                        GameObject showGoods = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.ShowGoods,
                         AppConfig.UIRoot,false);
                        showGoods.transform.position =
                            m_context.transform.position.WorldPosToNGUIPos();
                        // Placed 170 UI units above the soldier's position after conversion to UI
                        // space.
                        showGoods.transform.localPosition += new Vector3(0, 170, 0);
                        AngerEffectScript angerEffectScript = ObjectUtil.AddComponent<AngerEffectScript>(showGoods);
                        angerEffectScript.CollectAnger();
                    }
                }
            }


        }

        private void PlayCollectGoods(GoodsType type)
        {
            GameObject showGoods = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.ShowGoods,
                AppConfig.UIRoot, false);
            showGoods.transform.position =
                m_context.transform.position.WorldPosToNGUIPos();
            showGoods.transform.localPosition += new Vector3(0, 170, 0);
            // The pickup's Animation component runs only for a box (Database type) and stays off
            // for gold.
            showGoods.GetComponent<UnityEngine.Animation>().enabled = type == GoodsType.Database;
            CollectGoodsScript collectGoodsScript = ObjectUtil.AddComponent<CollectGoodsScript>(showGoods);
            collectGoodsScript.CollectGoods(type);
        }

        private void PlayGhostAnimation()
        {
            if (m_ghostAnimation == null)
            {
                m_ghostAnimation = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.SoldierGhost, m_context.transform, false).GetComponent<SkeletonAnimation>();
                m_ghostAnimation.transform.localPosition = new Vector3(-1f, 6.3f, 0f);
            }
            m_ghostAnimation.PlayAnimation("animation", false);
            m_ghostAnimation.state.Complete += PlayAnimationComplete;
        }

        /// <summary>
        /// Both the ghost and the body raise Complete, and removal waits until both have finished;
        /// then both handlers come off, so a pooled soldier's next life is not removed.
        /// </summary>
        private void PlayAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            if (m_ghostAnimation.state.AnimationOver && m_context.SoldierAnimation.state.AnimationOver)
            {
                m_ghostAnimation.state.Complete -= PlayAnimationComplete;
                m_context.SoldierAnimation.state.Complete -= PlayAnimationComplete;
                m_context.RemoveSoldier();
            }
        }

        public override void Cheer()
        {
            
        }
    }
}
