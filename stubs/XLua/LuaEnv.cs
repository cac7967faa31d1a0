// Replacement for xLua, written from its callers (XluaSingler and the generated XluaSinglerWrap),
// running Lua through MoonSharp. This file: the environment (one MoonSharp Script, the CS table, the
// generated initers), LuaTable over a MoonSharp Table, and the attributes the app's code carries.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Platforms;
using System.Reflection;

namespace XLua
{
    public enum GenFlag { No = 0, GCOptimize = 1 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    public class LuaTable : IDisposable
    {
        internal readonly Table table;
        readonly ObjectTranslator translator;

        internal LuaTable(ObjectTranslator translator, Table table)
        {
            this.translator = translator;
            this.table = table;
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            table.Set(translator.ToLua(key), translator.ToLua(value));
        }

        /// <summary>Reads the key as Lua's t[key] would (following __index), converted to TValue.</summary>
        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            object o = translator.ToCs(Index(table, translator.ToLua(key), 0), typeof(TValue));
            value = o == null ? default(TValue) : (TValue)o;
        }

        DynValue Index(Table t, DynValue key, int depth)
        {
            DynValue v = t.Get(key);
            DynValue index = t.MetaTable == null ? DynValue.Nil : t.MetaTable.Get("__index");
            if (!v.IsNil() || depth > 100) return v;
            if (index.Type == DataType.Table) return Index(index.Table, key, depth + 1);
            if (index.Type == DataType.Function || index.Type == DataType.ClrFunction)
                return translator.script.Call(index, DynValue.NewTable(t), key).ToScalar();
            return v;
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            table.MetaTable = metaTable == null ? null : metaTable.table;
        }

        /// <summary>MoonSharp's collector owns the table; Lua may still hold it, so nothing to free.</summary>
        public void Dispose() { }
    }

    public class LuaEnv : IDisposable
    {
        static readonly List<Action<LuaEnv, ObjectTranslator>> s_Initers = new List<Action<LuaEnv, ObjectTranslator>>();

        readonly ObjectTranslator translator;

        static LuaEnv()
        {
            // MoonSharp takes the UnityEngine stand-ins for Unity and makes its Unity asset loader the
            // scripts' default, which fails with "Error initializing UnityScriptLoader". This is plain
            // .NET: its platform detection is marked done (not Unity) before MoonSharp first runs, so
            // the scripts get the file-system loader. The Lua text is handed in, never loaded by name.
            typeof(PlatformAutoDetector).GetField("m_AutoDetectionsDone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            // Objects that reach Lua get MoonSharp's reflection descriptors, registered on demand.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
        }

        public LuaEnv()
        {
            var script = new Script();
            script.Options.DebugPrint = s => UnityEngine.Debug.Log("LUA: " + s);
            translator = new ObjectTranslator(script);
            Global = new LuaTable(translator, script.Globals);
            script.Globals["CS"] = translator.Namespace("");

            // The generated registration lives in the app's assembly, which this one cannot reference.
            Type gen = ObjectTranslator.FindType("XLua.CSObjectWrap.XLua_Gen_Initer_Register__");
            if (gen != null) RuntimeHelpers.RunClassConstructor(gen.TypeHandle);
            Action<LuaEnv, ObjectTranslator>[] initers;
            lock (s_Initers) initers = s_Initers.ToArray();
            foreach (var initer in initers) initer(this, translator);
        }

        public static void AddIniter(Action<LuaEnv, ObjectTranslator> initer)
        {
            lock (s_Initers) s_Initers.Add(initer);
        }

        public LuaTable Global { get; private set; }

        public LuaTable NewTable()
        {
            return new LuaTable(translator, new Table(translator.script));
        }

        /// <summary>Runs the chunk with env (or the globals) as its _ENV; returns its results.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            DynValue r = translator.script.DoString(chunk, env == null ? null : env.table, chunkName);
            DynValue[] values = r.Type == DataType.Tuple ? r.Tuple : r.IsVoid() ? new DynValue[0] : new[] { r };
            var results = new object[values.Length];
            for (int i = 0; i < values.Length; i++) results[i] = translator.ToCs(values[i], typeof(object));
            return results;
        }

        /// <summary>MoonSharp collects its own garbage; there is no C# reference queue to drain.</summary>
        public void Tick() { }

        public void Dispose() { }
    }
}
