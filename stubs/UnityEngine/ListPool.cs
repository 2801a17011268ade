// Stands in for Unity's engine (UnityEngine), which these machines lack: UnityEngine.Pool.ListPool hands out new lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public struct PooledObject<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public static class ListPool<T>
    {
        public static PooledObject<List<T>> Get(out List<T> value)
        {
            value = new List<T>();
            return default;
        }
    }
}
