/*
 * Walk state that only starts the "walk" animation; the movement itself comes from
 * SoldierContext.FixedUpdate, which moves the soldier each physics step while CurrentAction is
 * Walk.
 */
namespace Bow.Solider
{
    /// <summary>
    /// Walk状态
    /// </summary>
	public class SoldierWalkState : SoldierState
	{
        public SoldierWalkState()
        {

        }


        public override void Idle()
        {
           
        }

        public override void Walk()
        {
            m_context.SoldierAnimation.PlayAnimation("walk");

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
