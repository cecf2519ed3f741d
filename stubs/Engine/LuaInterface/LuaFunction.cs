// Stand-in for tolua's LuaInterface.LuaFunction (tolua stand-in handing the Lua work to the MoonSharp package; not the real tolua).
using MoonSharp.Interpreter;

namespace LuaInterface
{
    /// <summary>A Lua function that C# can call.</summary>
    public class LuaFunction
    {
        #region Fields

        private readonly Closure m_closure;

        #endregion

        internal LuaFunction(Closure closure)
        {
            m_closure = closure;
        }

        /// <summary>The MoonSharp closure behind this function.</summary>
        internal Closure Closure
        {
            get { return m_closure; }
        }

        /// <summary>
        /// Calls the function with the arguments converted as in LuaState and returns all its results
        /// (an empty array when it returns nothing).
        /// </summary>
        public object[] Call(params object[] args)
        {
            Script script = m_closure.OwnerScript;
            DynValue[] luaArgs = new DynValue[args == null ? 0 : args.Length];
            for (int i = 0; i < luaArgs.Length; i++)
            {
                luaArgs[i] = LuaState.ToDynValue(script, args[i]);
            }
            return LuaState.FromResults(m_closure.Call(luaArgs));
        }
    }
}
