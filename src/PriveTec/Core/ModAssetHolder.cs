/*
 * Indexes a mod's assets and loads them lazily. Refresh scans each direct subfolder of the mod
 * folder for an asset metadata file, keeps those that parse as valid and records a ModAssetInfo
 * for each. GetAsset later asks the creator registered for the info's type to load the asset from
 * that folder, and caches the result per info. The typed queries map an asset class to its
 * creator's type name and go through GetAsset. Dispose releases only cached assets and leaves the
 * index intact.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源持有者：一个模组文件夹内的资源，按类型通过 ModAssetCreatorFactory 加载
    /// </summary>
    public sealed class ModAssetHolder : IModAssetHolder
    {
        private readonly IMod mod;
        /// <summary>
        /// Kept in directory enumeration order, so which info GetFirstModAssetInfo returns depends
        /// on the order Directory.GetDirectories yields.
        /// </summary>
        private readonly List<ModAssetInfo> assetInfos = new List<ModAssetInfo>();
        private readonly Dictionary<ModAssetInfo, IModAsset> loadedAssets = new Dictionary<ModAssetInfo, IModAsset>();

        public ModAssetHolder(IMod mod)
        {
            this.mod = mod;
            Refresh();
        }

        /// <summary>
        /// 重新读取模组文件夹内每个带 assetmetadata.json 的子文件夹
        /// </summary>
        public void Refresh()
        {
            // Releases assets cached under the old infos before the list is rebuilt; otherwise
            // they would stay loaded under keys nothing can reach any more.
            Dispose();
            assetInfos.Clear();
            foreach (var folder in Directory.GetDirectories(Path.GetFullPath(mod.Folder)))
            {
                var metadataPath = Path.Combine(folder, ModConst.AssetMetadataFileName);
                if (!File.Exists(metadataPath))
                    continue;

                // A file that parses to null or to metadata reporting itself invalid is skipped,
                // but an exception thrown while parsing is not caught and ends the whole scan.
                var metadata = JsonUtility.FromJson<ModAssetBasicMetadata>(File.ReadAllText(metadataPath));
                if (metadata is not { IsValid: true })
                    continue;

                var assetInfo = new ModAssetInfo(metadata);
                // The lookup's result is not checked, so a folder whose type has no creator is
                // still listed, and its info gets whatever value the factory put in the out
                // parameter.
                ModAssetCreatorFactory.TryGetModAssetCreator(metadata.Description.Type, out var creator);
                assetInfo.Init(creator, mod, folder);
                assetInfos.Add(assetInfo);
            }
        }

        public ModAssetInfo GetFirstModAssetInfo() => assetInfos.Count > 0 ? assetInfos[0] : null;

        /// <summary>
        /// Appends to the caller's collection without clearing it; the parameter shadows the field,
        /// hence this.assetInfos.
        /// </summary>
        public void GetAllAssetInfo(ICollection<ModAssetInfo> assetInfos)
        {
            foreach (var assetInfo in this.assetInfos)
                assetInfos.Add(assetInfo);
        }

        /// <summary>
        /// Returns the live list, so a RemoveAsset or Refresh during an enumeration makes the
        /// list's enumerator throw on its next step.
        /// </summary>
        public IEnumerable<ModAssetInfo> GetAllAssetInfos() => assetInfos;

        /// <summary>
        /// 获取资源，只加载一次
        /// </summary>
        public IModAsset GetAsset(ModAssetInfo modAssetInfo)
        {
            // A failed load is not cached, so every later call for that info asks the creator
            // again.
            if (loadedAssets.TryGetValue(modAssetInfo, out var modAsset))
                return modAsset;

            if (!ModAssetCreatorFactory.TryGetModAssetCreator(modAssetInfo.AssetType, out var creator)
                || !creator.TryLoadFromFolder(mod, modAssetInfo.Folder, out modAsset))
                return null;

            // The loaded asset is initialised with the same creator, mod and folder its info got
            // in Refresh, before it is cached.
            modAsset.Init(creator, mod, modAssetInfo.Folder);
            loadedAssets[modAssetInfo] = modAsset;
            return modAsset;
        }

        public void GetAllAssets<TModAsset>(string assetType, ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new()
        {
            foreach (var assetInfo in assetInfos)
                if (assetInfo.AssetType == assetType && GetAsset(assetInfo) is TModAsset modAsset)
                    modAssets.Add(modAsset);
        }

        public void GetAllAssets<TModAsset>(ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new()
        {
            // If no creator is registered for TModAsset, nothing is added.
            if (ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<TModAsset>(out var creator))
                GetAllAssets(creator.AssetType, modAssets);
        }

        public IEnumerable<TModAsset> GetAllAssets<TModAsset>(string assetType) where TModAsset : IModAsset, new()
        {
            var modAssets = new List<TModAsset>();
            GetAllAssets(assetType, modAssets);
            return modAssets;
        }

        public IEnumerable<TModAsset> GetAllAssets<TModAsset>() where TModAsset : IModAsset, new()
        {
            var modAssets = new List<TModAsset>();
            GetAllAssets(modAssets);
            return modAssets;
        }

        /// <summary>
        /// Checks only the index, so this can be true for an asset that GetAsset then fails to
        /// load.
        /// </summary>
        public bool HasAsset(string assetType) => assetInfos.Exists(assetInfo => assetInfo.AssetType == assetType);

        public bool HasAsset<TModAsset>() where TModAsset : IModAsset, new()
        {
            return ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<TModAsset>(out var creator) && HasAsset(creator.AssetType);
        }

        /// <summary>
        /// True when any listed asset has any of the given types; an empty list gives false.
        /// </summary>
        public bool HasAssets(IList<string> assetTypes) => assetInfos.Exists(assetInfo => assetTypes.Contains(assetInfo.AssetType));

        public bool HasAssets(params string[] assetTypes) => HasAssets((IList<string>)assetTypes);

        /// <summary>
        /// 删除持有的资源及其文件夹
        /// </summary>
        public bool RemoveAsset(IModAsset modAsset)
        {
            // Only an asset loaded through this holder and still cached is found, compared by
            // reference; anything else gives false and deletes nothing.
            var assetInfo = assetInfos.Find(info => loadedAssets.TryGetValue(info, out var loaded) && loaded == modAsset);
            if (assetInfo == null)
                return false;

            // The asset is disposed before its folder is deleted recursively, so if the delete
            // throws, the asset is already disposed but its cache entry and info remain.
            modAsset.Dispose();
            Directory.Delete(assetInfo.Folder, true);
            loadedAssets.Remove(assetInfo);
            assetInfos.Remove(assetInfo);
            return true;
        }

        /// <summary>
        /// 释放已加载的资源
        /// </summary>
        public void Dispose()
        {
            // The info list stays, so GetAsset can load the same assets again afterwards.
            foreach (var modAsset in loadedAssets.Values)
                modAsset.Dispose();
            loadedAssets.Clear();
        }
    }
}
