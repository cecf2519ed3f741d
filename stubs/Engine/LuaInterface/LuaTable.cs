// Stand-in for tolua's LuaInterface.LuaTable (tolua stand-in handing the Lua work to the MoonSharp package; not the real tolua).
using MoonSharp.Interpreter;

namespace LuaInterface
{
    /// <summary>
    /// A Lua table. Values read out convert as in LuaState: numbers as double, booleans as bool,
    /// nested tables as LuaTable, nil as null.
    /// </summary>
    public class LuaTable
    {
        #region Fields

        private readonly Table m_table;

        #endregion

        internal LuaTable(Table table)
        {
            m_table = table;
        }

        /// <summary>The MoonSharp table behind this one.</summary>
        internal Table Table
        {
            get { return m_table; }
        }

        /// <summary>The value under a string key (null for nil).</summary>
        public object this[string key]
        {
            get { return LuaState.FromDynValue(m_table.Get(key)); }
        }

        /// <summary>The array part, elements 1 to #table, converted.</summary>
        public object[] ToArray()
        {
            object[] items = new object[m_table.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = LuaState.FromDynValue(m_table.Get(i + 1));
            }
            return items;
        }
    }
}
