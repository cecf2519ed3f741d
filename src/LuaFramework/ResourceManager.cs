using System;

namespace LuaFramework
{
    /// <summary>
    /// Resource manager of the framework. Assets come from Resources here (no asset bundles), so
    /// there is nothing to load before the game goes on.
    /// </summary>
    public class ResourceManager : Manager
    {
        /// <summary>
        /// Readies the resources, then calls func.
        /// </summary>
        public void initialize(Action func)
        {
            if (func != null)
            {
                func();
            }
        }
    }
}
