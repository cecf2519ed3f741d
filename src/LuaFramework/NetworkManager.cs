namespace LuaFramework
{
    /// <summary>
    /// The framework example's network: started and stopped through the Lua module "Network"
    /// (GameManager starts it only in AppFacade.ExampleMode; the game's own sockets are
    /// Bow.Network.SocketManager).
    /// </summary>
    public class NetworkManager : Manager
    {
        private bool m_started;

        /// <summary>
        /// Calls Lua Network.Start().
        /// </summary>
        public void OnInit()
        {
            m_started = true;
            Util.CallMethod("Network", "Start");
        }

        /// <summary>
        /// Calls Lua Network.Unload() if OnInit ran.
        /// </summary>
        public void Unload()
        {
            if (!m_started)
            {
                return;
            }
            m_started = false;
            Util.CallMethod("Network", "Unload");
        }
    }
}
