/*
 * Lifecycle states a bootable mod function reports: not initialized, not enabled, enabled.
 */
namespace ModFrameworkNs.Publish
{
    public enum BootableModFunctionState
    {
        NotInitialized,
        NotEnabled,
        Enabled,
    }
}
