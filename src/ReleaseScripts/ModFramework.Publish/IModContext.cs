/*
 * Gives a mod function its surroundings: the owning mod, the runner context, its settings, a
 * registry of functions looked up by type, and logging at three levels.
 */
using System;

namespace ModFrameworkNs.Publish
{
    public interface IModContext
    {
        IMod Mod { get; }
        IModRunnerContext RunnerContext { get; }
        IModSettings Settings { get; }

        bool TryGetModFunction(Type type, out IModFunction modFunction);
        bool TryGetModFunction<TModFunction>(out TModFunction modFunction) where TModFunction : IModFunction;

        bool RegisterFunction(IModFunction modFunction);
        bool UnregisterFunction(IModFunction modFunction);
        void Log(string message);
        void LogError(string message);
        void LogWarning(string message);
    }
}
