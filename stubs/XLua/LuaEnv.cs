// Replacement for xLua, written from its callers (XluaSingler and the generated XluaSinglerWrap).
// Its Lua runtime belongs to the Lua content issue; until then the calls say so.
using System;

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
        public void Set<TKey, TValue>(TKey key, TValue value) { throw new NotSupportedException("Lua runtime"); }
        public void Get<TKey, TValue>(TKey key, out TValue value) { throw new NotSupportedException("Lua runtime"); }
        public void SetMetaTable(LuaTable metaTable) { throw new NotSupportedException("Lua runtime"); }
        public void Dispose() { }
    }

    public class LuaEnv : IDisposable
    {
        public LuaTable Global { get { throw new NotSupportedException("Lua runtime"); } }
        public LuaTable NewTable() { throw new NotSupportedException("Lua runtime"); }
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null) { throw new NotSupportedException("Lua runtime"); }
        public void Tick() { }
        public void Dispose() { }
    }

    public class ObjectTranslator
    {
        public void Push(IntPtr L, object o) { throw new NotSupportedException("Lua runtime"); }
        public object FastGetCSObj(IntPtr L, int index) { throw new NotSupportedException("Lua runtime"); }
        public object GetObject(IntPtr L, int index, Type type) { throw new NotSupportedException("Lua runtime"); }
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        public ObjectTranslator Find(IntPtr L) { throw new NotSupportedException("Lua runtime"); }
    }

    public static class Utils
    {
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count, int setter_count, int type_id = -1) { throw new NotSupportedException("Lua runtime"); }
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type base_type, LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer) { throw new NotSupportedException("Lua runtime"); }
        public static void BeginClassRegister(Type type, IntPtr L, LuaDLL.lua_CSFunction creator, int class_field_count, int static_getter_count, int static_setter_count) { throw new NotSupportedException("Lua runtime"); }
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator) { throw new NotSupportedException("Lua runtime"); }
        public static void RegisterFunc(IntPtr L, int idx, string name, LuaDLL.lua_CSFunction func) { throw new NotSupportedException("Lua runtime"); }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        public static int lua_gettop(IntPtr L) { throw new NotSupportedException("Lua runtime"); }
        public static string lua_tostring(IntPtr L, int index) { throw new NotSupportedException("Lua runtime"); }
        public static void lua_pushstring(IntPtr L, string str) { throw new NotSupportedException("Lua runtime"); }
        public static int luaL_error(IntPtr L, string message) { throw new NotSupportedException("Lua runtime"); }
    }
}
