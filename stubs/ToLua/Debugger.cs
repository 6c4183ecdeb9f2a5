// Stand-in for the Lua runtime's LuaInterface.Debugger: logs through the Unity stand-in's Debug.
namespace LuaInterface {
    public static class Debugger {
        public static void Log(string message) { UnityEngine.Debug.Log(message); }
        public static void LogError(string message) { UnityEngine.Debug.LogError(message); }
    }
}
