// Stands in for Unity's engine (UnityEngine), which these machines lack: Object and Debug.
using System;

namespace UnityEngine
{
    /// <summary>
    /// 引擎对象：DestroyImmediate 之后转换为 false
    /// </summary>
    public class Object
    {
        private bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj != null)
            {
                obj.destroyed = true;
            }
        }
    }

    /// <summary>
    /// 日志，写到控制台
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }
}
