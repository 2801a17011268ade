/*
 * Looks up the assets of one mod through ModAssetInfo records, by type string or by asset class,
 * and tests for their presence. The generic lookups require a parameterless constructor on the
 * asset class. Refresh and Dispose are declared here without IDisposable.
 */
using System.Collections.Generic;

namespace ModFrameworkNs.Publish
{
    public interface IModAssetHolder
    {
        ModAssetInfo GetFirstModAssetInfo();
        void GetAllAssetInfo(ICollection<ModAssetInfo> assetInfos);
        IEnumerable<ModAssetInfo> GetAllAssetInfos();

        /// <summary>
        /// The overloads taking a collection add into storage the caller owns; the ones returning
        /// IEnumerable hand back a sequence instead.
        /// </summary>
        void GetAllAssets<TModAsset>(string assetType, ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new();
        void GetAllAssets<TModAsset>(ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new();

        IEnumerable<TModAsset> GetAllAssets<TModAsset>(string assetType) where TModAsset : IModAsset, new();
        IEnumerable<TModAsset> GetAllAssets<TModAsset>() where TModAsset : IModAsset, new();

        IModAsset GetAsset(ModAssetInfo modAssetInfo);
        bool HasAsset(string assetType);

        bool HasAsset<TModAsset>() where TModAsset : IModAsset, new();
        bool HasAssets(IList<string> assetTypes);
        /// <summary>
        /// The params form lets callers list several type strings inline instead of building a
        /// list.
        /// </summary>
        bool HasAssets(params string[] assetTypes);

        bool RemoveAsset(IModAsset modAsset);
        
        void Refresh();
        void Dispose();
    }
}
