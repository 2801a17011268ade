/*
 * Registry of mod assets that adds or removes them from a holder, a sequence or a whole mod, or
 * removes all for a mod location; each call reports the outcome as a bool.
 */
using System.Collections.Generic;

namespace ModFrameworkNs.Publish
{
    public interface IModAssetDict
    {
        bool RegisterModAssets(IModAssetHolder modAssetHolder);
        bool RegisterModAssets(IEnumerable<IModAsset> modAssets);
        bool UnregisterModAssets(IEnumerable<IModAsset> modAssets);
        bool UnregisterAllModAssets(ModLocation modLocation);

        bool RegisterAllModAssets(IMod mod);
        bool UnregisterAllModAssets(IMod mod);
    }
}
