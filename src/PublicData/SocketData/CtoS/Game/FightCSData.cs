using System.Collections.Generic;

namespace PublicData.SocketData.CtoS.Game
{
    /// <summary>
    /// A request whose only field is an id (troops, skill or living id, as the request says).
    /// </summary>
    public abstract class IdCSData
    {
        /// <summary>The id the request is about.</summary>
        public int ID;

        /// <summary>
        /// The fields by name, for the Lua codec.
        /// </summary>
        public Dictionary<string, object> GetLuaParams()
        {
            return new Dictionary<string, object> { { "ID", ID } };
        }
    }

    /// <summary>
    /// Reconnect request, sub-code 16.
    /// </summary>
    public class ReconnectFightCSData
    {
        /// <summary>True when reconnecting to a running battle, false when coming back from pick-up.</summary>
        public bool FightingFlag;

        /// <summary>
        /// The fields by name, for the Lua codec.
        /// </summary>
        public Dictionary<string, object> GetLuaParams()
        {
            return new Dictionary<string, object> { { "FightingFlag", FightingFlag } };
        }
    }

    /// <summary>
    /// Buy a soldier with gold, sub-code 15.
    /// </summary>
    public class CostGoldSoldierCSData : IdCSData
    {
    }

    /// <summary>
    /// Create a soldier, sub-code 1.
    /// </summary>
    public class CreateSoldierCSData : IdCSData
    {
    }

    /// <summary>
    /// Cast a skill, sub-code 6.
    /// </summary>
    public class UseMagicCSData : IdCSData
    {
    }

    /// <summary>
    /// Create a guard, sub-code 11.
    /// </summary>
    public class CreateGuardCSData
    {
        /// <summary>Troops id of the guard.</summary>
        public int ID;
        /// <summary>Guard place index.</summary>
        public int GuardPlace;

        /// <summary>
        /// The fields by name, for the Lua codec.
        /// </summary>
        public Dictionary<string, object> GetLuaParams()
        {
            return new Dictionary<string, object> { { "ID", ID }, { "GuardPlace", GuardPlace } };
        }
    }

    /// <summary>
    /// Upgrade a guard, sub-code 5.
    /// </summary>
    public class UpGuardCSData : IdCSData
    {
    }

    /// <summary>
    /// Remove a guard, sub-code 4.
    /// </summary>
    public class DelGuardCSData : IdCSData
    {
    }
}
