// Replacement for xLua, written from its callers (XluaSingler and the generated XluaSinglerWrap),
// running Lua through MoonSharp. This file: the translator between C# and Lua values (userdata,
// tables to objects, functions to delegates), the CS table of types, and the delayed wrap loaders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;

namespace XLua
{
    public class ObjectTranslator
    {
        internal readonly Script script;
        readonly Dictionary<Type, Action<IntPtr>> loaders = new Dictionary<Type, Action<IntPtr>>();
        internal readonly Dictionary<Type, WrapDescriptor> objectWraps = new Dictionary<Type, WrapDescriptor>();
        internal readonly Dictionary<Type, WrapDescriptor> classWraps = new Dictionary<Type, WrapDescriptor>();

        internal ObjectTranslator(Script script)
        {
            this.script = script;
            ObjectTranslatorPool.Instance.Add(script, this);
        }

        /// <summary>Keeps the generated __Register of a type, run the first time the type reaches Lua.</summary>
        public void DelayWrapLoader(Type type, Action<IntPtr> loader)
        {
            loaders[type] = loader;
        }

        /// <summary>
        /// In xLua, Push places the value on the native Lua state's stack; here it is appended to
        /// the list of the LuaFrame that L is a handle to, so L must come from LuaFrame.Run.
        /// </summary>
        public void Push(IntPtr L, object o) { LuaFrame.Of(L).Stack.Add(ToLua(o)); }
        public object FastGetCSObj(IntPtr L, int index)
        {
            DynValue v = LuaFrame.Of(L).At(index);
            return v.Type == DataType.UserData ? v.UserData.Object : null;
        }
        public object GetObject(IntPtr L, int index, Type type) { return ToCs(LuaFrame.Of(L).At(index), type); }

        /// <summary>The generated wrap of a type (or of its nearest wrapped base), loading it if still delayed.</summary>
        internal WrapDescriptor FindWrap(Type type, bool forClass)
        {
            for (Type t = type; t != null; t = forClass ? null : t.BaseType)
            {
                Action<IntPtr> loader;
                if (loaders.TryGetValue(t, out loader))
                {
                    loaders.Remove(t);
                    // In xLua, a delayed loader runs against the real Lua state; here each loader
                    // gets a fresh LuaFrame, whose registration tables the generated Begin/End
                    // Register calls fill and turn into a WrapDescriptor.
                    new LuaFrame(this).Run(L => { loader(L); return 0; });
                }
                WrapDescriptor wrap;
                if ((forClass ? classWraps : objectWraps).TryGetValue(t, out wrap)) return wrap;
            }
            return null;
        }

        internal DynValue ToLua(object o)
        {
            if (o == null) return DynValue.Nil;
            if (o is DynValue) return (DynValue)o;
            if (o is LuaTable) return DynValue.NewTable(((LuaTable)o).table);
            WrapDescriptor wrap = o is Type ? null : FindWrap(o.GetType(), false);
            return wrap != null ? UserData.Create(o, wrap) : DynValue.FromObject(script, o);
        }

        internal object ToCs(DynValue v, Type type)
        {
            if (v == null || v.IsNil()) return null;
            if (type == typeof(DynValue)) return v;
            switch (v.Type)
            {
                case DataType.UserData:
                    return v.UserData.Object;
                case DataType.Table:
                    return type == typeof(object) || type == typeof(LuaTable) ? new LuaTable(this, v.Table) : TableToObject(v.Table, type);
                case DataType.Function:
                case DataType.ClrFunction:
                    if (typeof(Delegate).IsAssignableFrom(type)) return MakeDelegate(type, v);
                    break;
            }
            if (type == typeof(string)) return v.CastToString();
            return type == typeof(object) ? v.ToObject() : v.ToObject(type);
        }

        /// <summary>A Lua array to a list or array; a Lua table to a new object filled field by field.</summary>
        object TableToObject(Table t, Type type)
        {
            Type elem = type.IsArray ? type.GetElementType()
                : type.IsGenericType && typeof(IList).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                var list = (IList)Activator.CreateInstance(type.IsArray ? typeof(List<>).MakeGenericType(elem) : type);
                for (int i = 1; i <= t.Length; i++) list.Add(ToCs(t.Get(i), elem));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(elem, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            object o = Activator.CreateInstance(type);
            foreach (TablePair pair in t.Pairs)
            {
                if (pair.Key.Type != DataType.String) continue;
                FieldInfo f = type.GetField(pair.Key.String, BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo p = f == null ? type.GetProperty(pair.Key.String, BindingFlags.Public | BindingFlags.Instance) : null;
                if (f != null) f.SetValue(o, ToCs(pair.Value, f.FieldType));
                else if (p != null && p.CanWrite) p.SetValue(o, ToCs(pair.Value, p.PropertyType));
            }
            return o;
        }

        /// <summary>A delegate of the given type whose call runs the Lua function.</summary>
        Delegate MakeDelegate(Type type, DynValue fn)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            Type ret = invoke.ReturnType;
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Func<object[], object> call = args =>
            {
                DynValue r = script.Call(fn, args.Select(ToLua).ToArray()).ToScalar();
                object o = ret == typeof(void) ? null : ToCs(r, ret);
                return o == null && ret.IsValueType && ret != typeof(void) ? Activator.CreateInstance(ret) : o;
            };
            Expression body = Expression.Invoke(Expression.Constant(call),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            body = ret == typeof(void) ? Expression.Block(typeof(void), body) : Expression.Convert(body, ret);
            return Expression.Lambda(type, body, ps).Compile();
        }

        /// <summary>A table of the CS tree under prefix: a name gives a type's statics or a deeper namespace.</summary>
        internal Table Namespace(string prefix)
        {
            var ns = new Table(script);
            ns.MetaTable = new Table(script);
            ns.MetaTable["__index"] = DynValue.NewCallback((ctx, args) =>
            {
                if (args[1].Type != DataType.String) return DynValue.Nil;
                string name = prefix + args[1].String;
                Type type = FindType(name);
                DynValue v;
                if (type == null) v = DynValue.NewTable(Namespace(name + "."));
                else v = UserData.CreateStatic(FindWrap(type, true) ?? new WrapDescriptor(this, type, null, null));
                ns.Set(args[1], v);
                return v;
            });
            return ns;
        }

        static bool s_AppLoaded;

        /// <summary>A type by full name in the loaded assemblies, loading the app's assembly if needed.</summary>
        internal static Type FindType(string fullName)
        {
            while (true)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = asm.GetType(fullName, false);
                    if (t != null) return t;
                }
                if (s_AppLoaded) return null;
                s_AppLoaded = true;
                try { Assembly.Load("Assembly-CSharp"); }
                catch (Exception) { return null; }
            }
        }
    }

    public class ObjectTranslatorPool
    {
        readonly ConditionalWeakTable<Script, ObjectTranslator> translators = new ConditionalWeakTable<Script, ObjectTranslator>();

        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        /// <summary>
        /// In xLua, this looks up the translator kept for that Lua state; here it is read straight
        /// from the LuaFrame behind L, so an L that is not a live LuaFrame handle has no translator
        /// to find.
        /// </summary>
        public ObjectTranslator Find(IntPtr L) { return LuaFrame.Of(L).Translator; }

        internal void Add(Script script, ObjectTranslator translator) { translators.AddOrUpdate(script, translator); }
        internal ObjectTranslator Find(Script script)
        {
            ObjectTranslator translator;
            return translators.TryGetValue(script, out translator) ? translator : null;
        }
    }
}
