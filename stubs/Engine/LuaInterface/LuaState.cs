// Stand-in for tolua's LuaInterface.LuaState (tolua stand-in handing the Lua work to the MoonSharp package; not the real tolua).
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace LuaInterface
{
    /// <summary>
    /// One Lua state: a MoonSharp script with every core module (json included) whose files and
    /// required modules are found in the search paths.
    /// </summary>
    public class LuaState : IDisposable
    {
        #region Fields

        private Script m_script;
        private readonly FileSystemScriptLoader m_loader;

        #endregion

        #region Construction

        static LuaState()
        {
            // MoonSharp takes any UnityEngine.* type (the engine stand-in's) for the Unity engine: its
            // static set-up then tries Unity's resource script loader and prints that failure. Each
            // state sets its own loader, so that set-up runs with Console.Out muted, and the platform
            // goes back to the .NET one (full io/os modules).
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            }
            finally
            {
                Console.SetOut(output);
            }
            Script.GlobalOptions.Platform = new DotNetCorePlatformAccessor();
            // Lua errors reach C# with the chunk and line in their message.
            Script.GlobalOptions.RethrowExceptionNested = true;
            UserData.RegistrationPolicy = new LuaRegistrationPolicy();

            var converters = Script.GlobalOptions.CustomConverters;
            converters.SetClrToScriptCustomConversion<LuaByteBuffer>((s, b) => DynValue.NewString(Encoding.UTF8.GetString(b.buffer ?? new byte[0])));
            converters.SetClrToScriptCustomConversion<byte[]>((s, b) => DynValue.NewString(Encoding.UTF8.GetString(b)));
            converters.SetClrToScriptCustomConversion<LuaTable>((s, t) => DynValue.NewTable(t.Table));
            converters.SetClrToScriptCustomConversion<LuaFunction>((s, f) => DynValue.NewClosure(f.Closure));
            converters.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
            converters.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(v.Function));
            converters.SetScriptToClrCustomConversion(DataType.String, typeof(LuaByteBuffer), v => new LuaByteBuffer(Encoding.UTF8.GetBytes(v.String)));
        }

        /// <summary>
        /// Creates the state: a MoonSharp script with all core modules (json included); print goes to Debug.Log.
        /// </summary>
        public LuaState()
        {
            m_loader = new FileSystemScriptLoader { IgnoreLuaPathGlobal = true, ModulePaths = new string[0] };
            m_script = new Script(CoreModules.Preset_Complete | CoreModules.Json);
            m_script.Options.ScriptLoader = m_loader;
            m_script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
        }

        #endregion

        #region Public API

        /// <summary>The MoonSharp script doing the Lua work.</summary>
        public Script Script
        {
            get { return m_script; }
        }

        /// <summary>
        /// Adds a folder searched by DoFile and require (as the pattern "folder/?.lua").
        /// </summary>
        public void AddSearchPath(string fullPath)
        {
            m_loader.ModulePaths = m_loader.ModulePaths.Append(Path.Combine(fullPath, "?.lua")).ToArray();
        }

        /// <summary>
        /// Kept for callers: the MoonSharp script is ready once constructed, so there is nothing to start.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Runs a Lua file ("Main", "Logic/Game" or "x.lua") found in the first search path holding it,
        /// as require finds a module.
        /// </summary>
        public void DoFile(string fileName)
        {
            string name = fileName.EndsWith(".lua", StringComparison.Ordinal) ? fileName.Substring(0, fileName.Length - 4) : fileName;
            string fullPath = m_loader.ResolveModuleName(name, m_script.Globals);
            if (fullPath == null)
            {
                throw new FileNotFoundException("Lua file not found in the search paths: " + fileName, fileName);
            }
            m_script.DoFile(fullPath);
        }

        /// <summary>
        /// A global, dotted paths allowed ("SocketReceive.OnRecvPacket"). Setting a System.Type exposes
        /// its static members; other objects go as MoonSharp userdata, dictionaries and lists as tables.
        /// </summary>
        public object this[string fullPath]
        {
            get
            {
                string key;
                Table table = FindTable(fullPath, false, out key);
                return table == null ? null : FromDynValue(table.Get(key));
            }
            set
            {
                string key;
                Table table = FindTable(fullPath, true, out key);
                table.Set(key, ToDynValue(m_script, value));
            }
        }

        /// <summary>The function at a dotted path, or null when there is none.</summary>
        public LuaFunction GetFunction(string fullPath)
        {
            return this[fullPath] as LuaFunction;
        }

        /// <summary>The table at a dotted path, or null when there is none.</summary>
        public LuaTable GetTable(string fullPath)
        {
            return this[fullPath] as LuaTable;
        }

        /// <summary>Drops the script; the state is unusable afterwards.</summary>
        public void Dispose()
        {
            m_script = null;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// C# to Lua: a Type becomes static userdata; the rest as MoonSharp converts it, with the custom
        /// converters (LuaByteBuffer/byte[] as strings) and the registration policy (enums as numbers,
        /// dictionaries and lists as tables).
        /// </summary>
        internal static DynValue ToDynValue(Script script, object value)
        {
            Type type = value as Type;
            if (type != null)
            {
                if (!UserData.IsTypeRegistered(type)) { UserData.RegisterType(type); }
                return UserData.CreateStatic(type);
            }
            return DynValue.FromObject(script, value);
        }

        /// <summary>
        /// Lua to C#: nil -> null, number -> double, boolean -> bool, string, table -> LuaTable,
        /// function -> LuaFunction, userdata -> its object.
        /// </summary>
        internal static object FromDynValue(DynValue value)
        {
            switch (value.Type)
            {
                case DataType.Nil:
                case DataType.Void:
                    return null;
                case DataType.Boolean:
                    return value.Boolean;
                case DataType.Number:
                    return value.Number;
                case DataType.String:
                    return value.String;
                case DataType.Table:
                    return new LuaTable(value.Table);
                case DataType.Function:
                    return new LuaFunction(value.Function);
                case DataType.UserData:
                    return value.UserData.Object;
                case DataType.Tuple:
                    return value.Tuple.Length > 0 ? FromDynValue(value.Tuple[0]) : null;
                default:
                    return value.ToObject();
            }
        }

        /// <summary>All results of a call (a tuple gives one element each, no result an empty array).</summary>
        internal static object[] FromResults(DynValue result)
        {
            if (result.Type == DataType.Void) { return new object[0]; }
            if (result.Type != DataType.Tuple) { return new object[] { FromDynValue(result) }; }

            object[] results = new object[result.Tuple.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = FromDynValue(result.Tuple[i]);
            }
            return results;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The table holding the last part of a dotted path (the part goes to key); missing tables on
        /// the way are created when create is set, else null is returned.
        /// </summary>
        private Table FindTable(string fullPath, bool create, out string key)
        {
            string[] parts = fullPath.Split('.');
            Table table = m_script.Globals;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                DynValue next = table.Get(parts[i]);
                if (next.Type != DataType.Table)
                {
                    if (!create)
                    {
                        key = null;
                        return null;
                    }
                    next = DynValue.NewTable(m_script);
                    table.Set(parts[i], next);
                }
                table = next.Table;
            }
            key = parts[parts.Length - 1];
            return table;
        }

        /// <summary>
        /// MoonSharp's automatic registration, except for enums, dictionaries, lists and types, so that
        /// these go to Lua as numbers, tables and static userdata instead of instance userdata.
        /// </summary>
        private sealed class LuaRegistrationPolicy : AutomaticRegistrationPolicy
        {
            public override bool AllowTypeAutoRegistration(Type type)
            {
                return !type.IsEnum
                    && !typeof(IDictionary).IsAssignableFrom(type)
                    && !typeof(IList).IsAssignableFrom(type)
                    && !typeof(Type).IsAssignableFrom(type);
            }
        }

        #endregion
    }
}
