
/*
 * Init reaches LuaEnv.AddIniter only from the static constructor, which runs when this class is
 * first touched. Init then binds XluaSingler to XluaSinglerWrap.__Register through
 * DelayWrapLoader.
 */
namespace XLua.CSObjectWrap
{
    /// <summary>
    /// 生成代码注册：每个LuaEnv创建时调用Init，把生成的Wrap交给translator，类型首次进入Lua时加载
    /// </summary>
    public class XLua_Gen_Initer_Register__
    {
        static void Init(LuaEnv luaenv, ObjectTranslator translator)
        {
            translator.DelayWrapLoader(typeof(XluaSingler), XluaSinglerWrap.__Register);
        }

        static XLua_Gen_Initer_Register__()
        {
            XLua.LuaEnv.AddIniter(Init);
        }
    }
}
