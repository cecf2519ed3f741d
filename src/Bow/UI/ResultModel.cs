using Bow.UI.Interface;
using PublicData.SocketData;

namespace Bow.UI
{
    /// <summary>
    /// The battle result to show; null for the local (new-player) battle, which has no server
    /// result.
    /// </summary>
    public class ResultModel : UIModel
    {
        /// <summary>
        /// The server's battle result.
        /// </summary>
        public BattleResultSCData Data;
    }
}
