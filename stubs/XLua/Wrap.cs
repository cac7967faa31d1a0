// Replacement for xLua, written from its callers (XluaSingler and the generated XluaSinglerWrap),
// running Lua through MoonSharp. This file: what generated wraps see. Their IntPtr L is a handle to
// a LuaFrame made for one call (arguments, then pushed results) or one registration (the tables at
// -4..-1 or -3..-1 that RegisterFunc fills); a registered type then reaches Lua as userdata whose
// descriptor dispatches names to the wrap's methods, getters and setters.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace XLua
{
    sealed class LuaFrame
    {
        public readonly ObjectTranslator Translator;
        public readonly List<DynValue> Stack = new List<DynValue>();
        public List<Dictionary<string, LuaDLL.lua_CSFunction>> Tables;
        public LuaDLL.lua_CSFunction Creator;

        public LuaFrame(ObjectTranslator translator) { Translator = translator; }

        public static LuaFrame Of(IntPtr L) { return (LuaFrame)GCHandle.FromIntPtr(L).Target; }

        public int Run(Func<IntPtr, int> f)
        {
            GCHandle handle = GCHandle.Alloc(this);
            try { return f(GCHandle.ToIntPtr(handle)); }
            finally { handle.Free(); }
        }

        /// <summary>Lua's stack index: 1 is the first argument, -1 the top; nil past either end.</summary>
        public DynValue At(int index)
        {
            int i = index < 0 ? Stack.Count + index : index - 1;
            return i >= 0 && i < Stack.Count ? Stack[i] : DynValue.Nil;
        }

        public void BeginTables(int count)
        {
            Tables = new List<Dictionary<string, LuaDLL.lua_CSFunction>>();
            for (int i = 0; i < count; i++) Tables.Add(new Dictionary<string, LuaDLL.lua_CSFunction>());
        }

        /// <summary>Calls a wrap function with these arguments; returns the values it says it pushed.</summary>
        public static DynValue[] Call(ObjectTranslator translator, LuaDLL.lua_CSFunction fn, IList<DynValue> args)
        {
            var frame = new LuaFrame(translator);
            frame.Stack.AddRange(args);
            int n = Math.Max(0, Math.Min(frame.Run(L => fn(L)), frame.Stack.Count));
            return frame.Stack.GetRange(frame.Stack.Count - n, n).ToArray();
        }
    }

    /// <summary>Lua's view of a wrapped type's objects, or of a type itself (object null; tables null
    /// when the type has no generated wrap).</summary>
    sealed class WrapDescriptor : IUserDataDescriptor
    {
        readonly ObjectTranslator translator;
        readonly Dictionary<string, LuaDLL.lua_CSFunction> meta, methods, getters, setters;
        readonly LuaDLL.lua_CSFunction creator;
        readonly IUserDataDescriptor reflection;
        readonly Dictionary<string, DynValue> callbacks = new Dictionary<string, DynValue>();

        public WrapDescriptor(ObjectTranslator translator, Type type, List<Dictionary<string, LuaDLL.lua_CSFunction>> tables, LuaDLL.lua_CSFunction creator)
        {
            this.translator = translator;
            Type = type;
            if (tables == null)
            {
                tables = new List<Dictionary<string, LuaDLL.lua_CSFunction>>();
                for (int i = 0; i < 3; i++) tables.Add(new Dictionary<string, LuaDLL.lua_CSFunction>());
            }
            int n = tables.Count;
            meta = n > 3 ? tables[n - 4] : new Dictionary<string, LuaDLL.lua_CSFunction>();
            methods = tables[n - 3];
            getters = tables[n - 2];
            setters = tables[n - 1];
            this.creator = creator;
            // Members the wrap leaves out (a base class's, such as gameObject) go through reflection.
            reflection = UserData.RegisterType(type);
        }

        public string Name { get { return Type.Name; } }
        public Type Type { get; private set; }

        DynValue Self(object obj) { return obj == null ? null : UserData.Create(obj, this); }

        DynValue Callback(string name, LuaDLL.lua_CSFunction fn)
        {
            DynValue cb;
            if (!callbacks.TryGetValue(name, out cb))
            {
                cb = DynValue.NewCallback((ctx, args) =>
                {
                    DynValue[] r = LuaFrame.Call(translator, fn, args.GetArray(0));
                    return r.Length == 1 ? r[0] : DynValue.NewTuple(r);
                }, name);
                callbacks[name] = cb;
            }
            return cb;
        }

        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
        {
            LuaDLL.lua_CSFunction fn;
            string name = index.Type == DataType.String ? index.String : null;
            if (name == null) return reflection.Index(script, obj, index, isDirectIndexing);
            if (methods.TryGetValue(name, out fn)) return Callback(name, fn);
            if (getters.TryGetValue(name, out fn))
            {
                DynValue[] r = LuaFrame.Call(translator, fn, obj == null ? new DynValue[0] : new[] { Self(obj) });
                return r.Length > 0 ? r[0] : DynValue.Nil;
            }
            // As in xLua, a name the type does not have reads as nil.
            return reflection.Index(script, obj, index, isDirectIndexing) ?? DynValue.Nil;
        }

        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
        {
            LuaDLL.lua_CSFunction fn;
            if (index.Type != DataType.String || !setters.TryGetValue(index.String, out fn))
                return reflection.SetIndex(script, obj, index, value, isDirectIndexing);
            LuaFrame.Call(translator, fn, obj == null ? new[] { value } : new[] { Self(obj), value });
            return true;
        }

        public string AsString(object obj) { return obj == null ? Type.FullName : obj.ToString(); }

        public DynValue MetaIndex(Script script, object obj, string metaname)
        {
            LuaDLL.lua_CSFunction fn;
            if (metaname == "__call" && obj == null && creator != null) return Callback(metaname, creator);
            if (metaname == "__call" && obj == null)
            {
                // CS.Some.Type(args) constructs, as in xLua; MoonSharp names the constructors __new.
                DynValue ctor = reflection.Index(script, null, DynValue.NewString("__new"), true);
                return ctor == null ? null : DynValue.NewCallback((ctx, args) => ctx.Call(ctor, args.GetArray(1)));
            }
            if (meta.TryGetValue(metaname, out fn)) return Callback(metaname, fn);
            return reflection.MetaIndex(script, obj, metaname);
        }

        public bool IsTypeCompatible(Type type, object obj) { return type.IsInstanceOfType(obj); }
    }

    public static class Utils
    {
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1)
        {
            LuaFrame.Of(L).BeginTables(4);
        }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            translator.objectWraps[type] = new WrapDescriptor(translator, type, LuaFrame.Of(L).Tables, null);
            // Objects of the type that reach Lua through reflection (a return value) get the wrap too.
            Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion(type, (script, o) =>
            {
                ObjectTranslator t = ObjectTranslatorPool.Instance.Find(script);
                WrapDescriptor wrap = t == null ? null : t.FindWrap(type, false);
                return wrap == null ? null : UserData.Create(o, wrap);
            });
        }

        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count)
        {
            LuaFrame frame = LuaFrame.Of(L);
            frame.BeginTables(3);
            frame.Creator = creator;
        }

        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            LuaFrame frame = LuaFrame.Of(L);
            translator.classWraps[type] = new WrapDescriptor(translator, type, frame.Tables, frame.Creator);
        }

        /// <summary>Files the function in the registration table at idx (-4..-1 or -3..-1).</summary>
        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            List<Dictionary<string, LuaDLL.lua_CSFunction>> tables = LuaFrame.Of(L).Tables;
            tables[tables.Count + idx][name] = func;
        }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        public static int lua_gettop(IntPtr L) { return LuaFrame.Of(L).Stack.Count; }

        /// <summary>A string, or a number's string form; null for anything else.</summary>
        public static string lua_tostring(IntPtr L, int index) { return LuaFrame.Of(L).At(index).CastToString(); }

        public static void lua_pushstring(IntPtr L, string str)
        {
            LuaFrame.Of(L).Stack.Add(str == null ? DynValue.Nil : DynValue.NewString(str));
        }

        /// <summary>Raises a Lua error with the message; never returns.</summary>
        public static int luaL_error(IntPtr L, string message) { throw new ScriptRuntimeException(message); }
    }
}
