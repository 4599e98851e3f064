// Stand-in for uLua's LuaInterface.LuaState, served by NLua; DoFile reads the script from Resources as a text asset.
using NLua.Exceptions;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState : NLua.Lua
    {
        // strings cross as UTF-8, as uLua passes them (NLua's default is ASCII)
        public LuaState() { State.Encoding = System.Text.Encoding.UTF8; }

        public new object[] DoFile(string fileName)
        {
            string path = fileName.EndsWith(".lua") || fileName.EndsWith(".txt") ? fileName.Substring(0, fileName.Length - 4) : fileName;
            TextAsset script = Resources.Load<TextAsset>(path);
            if (script == null)
                throw new LuaScriptException("cannot open " + fileName, fileName);
            return DoString(script.text, fileName);
        }
    }
}
