using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Base of the framework managers: reaches the facade and the other managers by their names.
    /// </summary>
    public class Manager : MonoBehaviour
    {
        /// <summary>
        /// The facade that holds the managers.
        /// </summary>
        protected AppFacade facade
        {
            get { return AppFacade.Instance; }
        }

        /// <summary>
        /// The Lua manager ("LuaScriptMgr").
        /// </summary>
        protected LuaManager LuaManager
        {
            get { return facade.GetManager<LuaManager>("LuaScriptMgr"); }
        }

        /// <summary>
        /// The resource manager ("ResourceManager").
        /// </summary>
        protected ResourceManager ResManager
        {
            get { return facade.GetManager<ResourceManager>("ResourceManager"); }
        }

        /// <summary>
        /// The network manager ("NetworkManager").
        /// </summary>
        protected NetworkManager NetManager
        {
            get { return facade.GetManager<NetworkManager>("NetworkManager"); }
        }

        /// <summary>
        /// The thread manager ("ThreadManager").
        /// </summary>
        protected ThreadManager ThreadManager
        {
            get { return facade.GetManager<ThreadManager>("ThreadManager"); }
        }
    }
}
