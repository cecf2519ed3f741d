/*
 * Cheer state: plays the looping "cheer" animation when the skeleton has one, and otherwise sends
 * the soldier back through the context's Idle, which swaps the state to idle; every other call
 * does nothing.
 */
namespace Bow.Solider
{
    public class SoldierCheerState : SoldierState
    {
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
            
        }

        public override void Cheer()
        {
           
            if (m_context.SoldierAnimation.GetAnimationByName("cheer") != null)
            {
                m_context.SoldierAnimation.PlayAnimation("cheer", true);
            }
            else
            {
                m_context.Idle();
            }
        }
    }
}
