/*
 * Exposes the XluaSingler class to Lua through xLua's binding layer. __Register fills the instance
 * tables with five methods, two getters and two setters, then adds a class-level constructor and a
 * static Instance getter. Every callback looks up the ObjectTranslator for the Lua state and reads
 * its receiver from stack slot 1 and its arguments from the slots after it. It then calls the
 * matching C# member and returns how many values it pushed back to Lua. Any C# exception is caught
 * and rethrown in Lua through luaL_error, so it never crosses the native boundary.
 */
using System;
using System.Collections.Generic;

namespace XLua.CSObjectWrap
{
    public class XluaSinglerWrap
    {
        public XluaSinglerWrap()
        {
        }
        /// <summary>
        /// Must run against a Lua state before scripts touch XluaSingler; each registered name maps
        /// a Lua key to one of the static callbacks below.
        /// </summary>
        public static void __Register(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(XluaSingler);
            // The counts 0, 5, 2 and 2 presize the meta, method, getter and setter tables, so they
            // should match the registrations that follow. The -3, -2 and -1 indexes then address
            // the method, getter and setter tables that this call leaves on the stack.
            Utils.BeginObjectRegister(type, L, objectTranslator, 0, 5, 2, 2, -1);
            Utils.RegisterFunc(L, -3, "AddTargetObj", _m_AddTargetObj);
            Utils.RegisterFunc(L, -3, "ReMoveTargetObj", _m_ReMoveTargetObj);
            Utils.RegisterFunc(L, -3, "RestLua", _m_RestLua);
            Utils.RegisterFunc(L, -3, "loadLuaFileLogicl", _m_loadLuaFileLogicl);
            Utils.RegisterFunc(L, -3, "AddResoundList", _m_AddResoundList);
            // Both field names appear twice, once in the getter table and once in the setter
            // table, so Lua can read and assign them.
            Utils.RegisterFunc(L, -2, "_MainDirName", _g_get__MainDirName);
            Utils.RegisterFunc(L, -2, "_inluaJection", _g_get__inluaJection);
            Utils.RegisterFunc(L, -1, "_MainDirName", _s_set__MainDirName);
            Utils.RegisterFunc(L, -1, "_inluaJection", _s_set__inluaJection);
            // The null arguments add no extra handlers beyond the tables filled above.
            Utils.EndObjectRegister(type, L, objectTranslator, null, null, null, null, null);
            // The counts 1, 1 and 0 allow one class field, one static getter and no static setter.
            // Instance is therefore readable but not assignable from Lua.
            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 1, 0);
            Utils.RegisterFunc(L, -2, "Instance", _g_get_Instance);
            Utils.EndClassRegister(type, L, objectTranslator);
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // Only a stack of exactly one value is accepted. Any other count skips
                // construction and reaches the invalid-arguments error at the end.
                if (LuaDLL.Lua.lua_gettop(L) == 1)
                {
                    
                    XluaSingler obj = new XluaSingler();
                    // The new object is pushed through the translator, and the return value of 1
                    // tells Lua that one result is on the stack.
                    translator.Push(L, obj);
                    return 1;
                }

            }
            catch (System.Exception e)
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + e);
            }
            // Reached when the argument count check fails without an exception.
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to XluaSingler constructor!");
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _m_AddTargetObj(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                // The receiver comes from slot 1, as in a Lua colon call such as
                // obj:AddTargetObj(x).
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                // Slot 2 is converted to InLuaJection through the translator before the cast.
                InLuaJection _inLuaJectionTable = (InLuaJection)translator.GetObject(L, 2, typeof(InLuaJection));
                    
                gen_to_be_invoked.AddTargetObj( _inLuaJectionTable );
                // The C# method returns nothing, so nothing is pushed and the result count is 0.
                return 0;
            }
            catch (System.Exception gen_e) 
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _m_ReMoveTargetObj(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                    
                // Takes no arguments beyond the receiver, so only slot 1 is read.
                gen_to_be_invoked.ReMoveTargetObj(  );
                return 0;
            }
            catch (System.Exception gen_e) 
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _m_RestLua(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                    
                gen_to_be_invoked.RestLua(  );
                return 0;
            }
            catch (System.Exception gen_e) 
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _m_loadLuaFileLogicl(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                // The single string argument is read from slot 2.
                System.String gen_param0 = LuaDLL.Lua.lua_tostring(L, 2);
                    
                gen_to_be_invoked.loadLuaFileLogicl( gen_param0 );
                return 0;
            }
            catch (System.Exception gen_e) 
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _m_AddResoundList(IntPtr L)
        {
            try
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                // The two string arguments come from slots 2 and 3, in the same order as the C#
                // parameters.
                System.String gen_param0 = LuaDLL.Lua.lua_tostring(L, 2);
                System.String gen_param1 = LuaDLL.Lua.lua_tostring(L, 3);
                    
                gen_to_be_invoked.AddResoundList( gen_param0, gen_param1 );
                return 0;
            }
            catch (System.Exception gen_e) 
            {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_Instance(IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                    // As a static getter it reads no receiver and pushes the current
                    // XluaSingler.Instance value directly.
                    translator.Push(L, XluaSingler.Instance);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get__MainDirName(IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                    // The string field goes onto the stack as a Lua string, and the getter reports
                    // one result.
                    LuaDLL.Lua.lua_pushstring(L, gen_to_be_invoked._MainDirName);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get__inluaJection(IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                    // Unlike the string getter, the list is pushed through the translator as a
                    // general object.
                    translator.Push(L, gen_to_be_invoked._inluaJection);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set__MainDirName(IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                // The assignment's value is in slot 2, and the setter pushes nothing, so it
                // returns 0.
                gen_to_be_invoked._MainDirName = LuaDLL.Lua.lua_tostring(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallbackAttribute(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set__inluaJection(IntPtr L)
        {
            try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                XluaSingler gen_to_be_invoked = (XluaSingler)translator.FastGetCSObj(L, 1);
                // If GetObject yields something other than a List of InLuaJection, the cast throws
                // and the catch below turns it into a Lua error.
                gen_to_be_invoked._inluaJection = (System.Collections.Generic.List<InLuaJection>)translator.GetObject(L, 2, typeof(System.Collections.Generic.List<InLuaJection>));
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
    }
}
