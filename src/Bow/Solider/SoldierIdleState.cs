/*
 * Idle state that plays the idle animation. SR soldiers not of Siege kind, and all SSR soldiers,
 * alternate between "idle" and "idle2" on each Idle call, starting with "idle2"; all other
 * soldiers always play "idle".
 */
using System;

namespace Bow.Solider
{
    /// <summary>
    /// Idle状态
    /// </summary>
	public class SoldierIdleState :SoldierState
	{
        public SoldierIdleState()
        {

        }
	    /// <summary>
	    /// Holds the last idle name so that the next call can switch it.
	    /// </summary>
	    private string m_idleName = "idle";
	    private System.Random m_random = new Random();
        public override void Idle()
        {
            if ((m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.SR && m_context.Info.KindType != Data.KindType.Siege)   
                || m_context.Info.SoldierType == (int)PublicData.Player.SoldierType.SSR)
            {
                if (m_idleName == "idle")
                {
                    m_idleName = "idle2";
                }
                else
                {
                    m_idleName = "idle";
                }

            }



            m_context.SoldierAnimation.PlayAnimation(m_idleName);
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
            
        }

        public override void Cheer()
        {
            
        }
    }
}
