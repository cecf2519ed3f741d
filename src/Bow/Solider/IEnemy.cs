using Bow.Data;

namespace Bow.Solider
{
    /// <summary>
    /// Something a soldier can attack: another soldier or a castle.
    /// </summary>
    public interface IEnemy
    {
        /// <summary>
        /// Takes the damage; true while it is still alive.
        /// </summary>
        bool Dot(int attack);

        /// <summary>
        /// Goes on walking (its attacker has died).
        /// </summary>
        void Walk();

        /// <summary>
        /// The soldier data behind it, or null when it is no soldier.
        /// </summary>
        T GetObject<T>() where T : SoldierInfo, new();
    }
}
