using System.Collections.Generic;

namespace PublicData.SocketData.CtoS.Game
{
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
    public class CostGoldSoldierCSData
    {
        /// <summary>Troops id.</summary>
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
    /// Create a soldier, sub-code 1.
    /// </summary>
    public class CreateSoldierCSData
    {
        /// <summary>Troops id.</summary>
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
    /// Cast a skill, sub-code 6.
    /// </summary>
    public class UseMagicCSData
    {
        /// <summary>Skill id.</summary>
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
    public class UpGuardCSData
    {
        /// <summary>Living id of the guard.</summary>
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
    /// Remove a guard, sub-code 4.
    /// </summary>
    public class DelGuardCSData
    {
        /// <summary>Living id of the guard.</summary>
        public int ID;

        /// <summary>
        /// The fields by name, for the Lua codec.
        /// </summary>
        public Dictionary<string, object> GetLuaParams()
        {
            return new Dictionary<string, object> { { "ID", ID } };
        }
    }
}
