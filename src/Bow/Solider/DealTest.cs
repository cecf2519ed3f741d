/*
 * A SoldierState whose overrides are all empty, so a soldier switched into it does nothing on any
 * idle, walk, attack, damage, die or cheer call.
 */
namespace Bow.Solider
{
    public class DealTest : SoldierState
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
            
        }
    }
}
