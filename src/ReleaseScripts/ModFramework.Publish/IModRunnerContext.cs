/*
 * Runner-wide lookups: a typed context, a mod by its location, and the settings for a mod
 * location.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModRunnerContext
    {
        bool TryGetContext<TContext>(out TContext context) where TContext : IContext;

        bool TryGetMod(ModLocation modLocation, out IMod mod);
        IModSettings GetModSettings(ModLocation modLocation);        
    }
}
