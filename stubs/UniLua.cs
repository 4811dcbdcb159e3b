// UniLua 替身 (stand-in): 交给 MoonSharp. NewState 建一个不带模块的 MoonSharp Script, L_OpenLibs 注册 Lua 标准库.
using MoonSharp.Interpreter;

namespace UniLua
{
    public interface ILuaState
    {
        void L_OpenLibs();
    }

    public static class LuaAPI
    {
        public static ILuaState NewState()
        {
            return new LuaState();
        }
    }

    internal class LuaState : Script, ILuaState
    {
        public LuaState()
            : base(CoreModules.None)
        {
        }

        public void L_OpenLibs()
        {
            Globals.RegisterCoreModules(CoreModules.Preset_Complete);
        }
    }
}
