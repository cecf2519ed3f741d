using System.Collections.Generic;

namespace PublicData.SocketData.CtoS
{
    /// <summary>
    /// Pick-up (matchmaking) request, fight first code 2.
    /// </summary>
    public class PickUpData
    {
        /// <summary>GameType value of the battle asked for.</summary>
        public int GameType;

        /// <summary>
        /// The fields by name, for the Lua codec.
        /// </summary>
        public Dictionary<string, object> GetLuaParams()
        {
            return new Dictionary<string, object> { { "GameType", GameType } };
        }
    }
}
