/*
 * Extends a mod function with a reported state and with switching it on and off.
 */
namespace ModFrameworkNs.Publish
{
    public interface IBootableModFunction : IModFunction
    {
        BootableModFunctionState State { get; }
        void Enable();
        void Disable();
    }
}
