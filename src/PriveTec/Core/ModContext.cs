/*
 * Holds one loaded mod together with its runner and settings, and owns the mod's list of
 * functions. RegisterFunction adds a function once and initialises it with this context.
 * UnregisterFunction removes a function, disables it if it is bootable, and disposes it. The log
 * methods prefix each message with the mod's English name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 一个已加载模组的上下文
    /// </summary>
    public sealed class ModContext : IModContext
    {
        private readonly List<IModFunction> functions = new List<IModFunction>();

        public ModContext(IMod mod, IModRunnerContext runnerContext, IModSettings settings)
        {
            Mod = mod;
            RunnerContext = runnerContext;
            Settings = settings;
        }

        public IMod Mod { get; }
        public IModRunnerContext RunnerContext { get; }
        public IModSettings Settings { get; }

        /// <summary>
        /// 已注册的模组功能
        /// </summary>
        public IReadOnlyList<IModFunction> Functions => functions;

        public bool TryGetModFunction(Type type, out IModFunction modFunction)
        {
            // Returns the first registered function, in registration order, that is an instance of
            // the type, so asking for an interface or base type also matches derived functions.
            modFunction = functions.Find(type.IsInstanceOfType);
            return modFunction != null;
        }

        public bool TryGetModFunction<TModFunction>(out TModFunction modFunction) where TModFunction : IModFunction
        {
            var found = TryGetModFunction(typeof(TModFunction), out var function);
            modFunction = found ? (TModFunction)function : default;
            return found;
        }

        /// <summary>
        /// 注册并初始化模组功能
        /// </summary>
        public bool RegisterFunction(IModFunction modFunction)
        {
            // The duplicate check keeps this context from initialising a function twice, and the
            // function is added before Init so Functions already lists it while Init runs.
            if (functions.Contains(modFunction))
                return false;

            functions.Add(modFunction);
            modFunction.Init(this);
            return true;
        }

        /// <summary>
        /// 注销模组功能，关闭并销毁它
        /// </summary>
        public bool UnregisterFunction(IModFunction modFunction)
        {
            // A function not registered here is left untouched and gives false.
            if (!functions.Remove(modFunction))
                return false;

            if (modFunction is IBootableModFunction bootableModFunction)
                bootableModFunction.Disable();
            modFunction.Dispose();
            return true;
        }

        public void Log(string message) => Debug.Log(WithModName(message));

        public void LogError(string message) => Debug.LogError(WithModName(message));

        public void LogWarning(string message) => Debug.LogWarning(WithModName(message));

        private string WithModName(string message) => $"[{Mod.Metadata.GetName(ModLanguageType.english)}] {message}";
    }
}
