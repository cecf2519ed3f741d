/*
 * Base for the soldier states that SoldierContext switches between, plus DieData, which carries a
 * dead soldier's LivingId and the Gold, Anger and Box amounts that SoldierDieState reads.
 */
using PublicData.Player;
using UnityEngine;

namespace Bow.Solider
{


    /// <summary>
    /// 兵状态
    /// </summary>
    public abstract class SoldierState
    {

        protected SoldierContext m_context;
        public abstract void Idle();
        public abstract void Walk();
        public abstract void Attack();
        public abstract void Dot();
        public abstract void Die(DieData dieData);

        public abstract void Cheer();


        /// <summary>
        /// The context calls this before every state method, so m_context is set whenever a state
        /// runs.
        /// </summary>
        public void SetContext(SoldierContext context)
        {
            m_context = context;
        }
	}

    public class DieData
    {
        public DieData(int livingId)
        {
            LivingId = livingId;
        }
        public int LivingId { get; set; }                //唯一ID
        
        public int Gold { get; set; }

        public int Anger { get; set; }

        public int Box { get; set; }
    }
}
