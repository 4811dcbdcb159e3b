/*
 * The first instance to wake creates one UniLua state with the standard libraries opened, and
 * later instances reuse the static Lua.
 */
using UnityEngine;



namespace MobileGameDemo
{
    public class LuaInitHelper : MonoBehaviour
    {
        public static UniLua.ILuaState Lua;

        public LuaInitHelper()
            : base()
        {

        }

        void Awake()
        {
            if (Lua == null)
            {
                Lua = UniLua.LuaAPI.NewState();
                Lua.L_OpenLibs();
            }
        }
    }
}
