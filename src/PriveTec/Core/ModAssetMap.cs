/*
 * Holds assets keyed by location, plus a separate map from a caller-chosen key (TMapping) to a
 * location, so an asset can be found by that external key. SetMapping accepts only locations
 * already added, so assets must be added before saved mappings are restored. SetNewMapping then
 * gives keys to assets still unmapped, and OutputMapping exports every key and location pair.
 * Clear empties both maps. Nothing removes single entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源字典映射
    /// </summary>
    public sealed class ModAssetMap<TMapping, TModAsset> where TModAsset : IModAsset
    {
        private readonly Dictionary<ModAssetLocation, TModAsset> modAssetDict = new Dictionary<ModAssetLocation, TModAsset>();
        private readonly Dictionary<TMapping, ModAssetLocation> mapDict = new Dictionary<TMapping, ModAssetLocation>();

        public event Action<IModAsset> OnAdded;

        /// <summary>
        /// 资源数量
        /// </summary>
        public int Count => modAssetDict.Count;

        /// <summary>
        /// 资源字典
        /// </summary>
        public Dictionary<ModAssetLocation, TModAsset> ModAssetDict => modAssetDict;

        /// <summary>
        /// 尝试获取模组资源
        /// </summary>
        public bool TryGetModAsset(in TMapping mapping, out TModAsset modAsset)
        {
            // Resolves in two steps: key to location, then location to asset.
            if (!mapDict.TryGetValue(mapping, out var modAssetLocation))
            {
                modAsset = default;
                return false;
            }

            return modAssetDict.TryGetValue(modAssetLocation, out modAsset);
        }

        /// <summary>
        /// 尝试获取模组资源
        /// </summary>
        public bool TryGetModAsset(ModAssetLocation location, out TModAsset modAsset)
        {
            return modAssetDict.TryGetValue(location, out modAsset);
        }

        /// <summary>
        /// 尝试获取模组资源
        /// </summary>
        public bool TryGetModAsset(in ModAssetLocationMapping<TMapping> modAssetLocationMapping, out TModAsset modAsset)
        {
            // Only the pair's location is used. Its Mapping key is ignored.
            return modAssetDict.TryGetValue(modAssetLocationMapping.ModAssetLocation, out modAsset);
        }

        /// <summary>
        /// 添加模组资源
        /// </summary>
        public void Add(TMapping mapping, TModAsset modAsset)
        {
            var modAssetLocation = modAsset.Location;
            // An existing asset at the same location is replaced. Any other key that already
            // pointed to this location keeps pointing to it, so several keys can resolve to the
            // same asset.
            modAssetDict[modAssetLocation] = modAsset;
            mapDict[mapping] = modAssetLocation;
            OnAdded?.Invoke(modAsset);
        }

        /// <summary>
        /// 添加模组资源范围
        /// </summary>
        /// <param name="modAssets"></param>
        public void AddRange(IEnumerable<TModAsset> modAssets)
        {
            // No keys are assigned here. These assets stay unmapped until SetMapping or
            // SetNewMapping covers them.
            foreach (var modAsset in modAssets)
            {
                var modAssetLocation = modAsset.Location;
                modAssetDict[modAssetLocation] = modAsset;
                OnAdded?.Invoke(modAsset);
            }
        }

        public void Clear()
        {
            modAssetDict.Clear();
            mapDict.Clear();
        }

        /// <summary>
        /// 遍历模组资源
        /// </summary>
        public void ForEach(Action<TModAsset> handle)
        {
            foreach (var (_, modAsset) in modAssetDict)
                handle.Invoke(modAsset);
        }

        /// <summary>
        /// 设置模组资源映射
        /// </summary>
        public void SetMapping(in ModAssetLocationMapping<TMapping> modAssetLocationMapping)
        {
            // A mapping whose location is not in the asset map is dropped silently.
            if (!modAssetDict.TryGetValue(modAssetLocationMapping.ModAssetLocation, out _))
                return;

            mapDict[modAssetLocationMapping.Mapping] = modAssetLocationMapping.ModAssetLocation;
        }

        /// <summary>
        /// 设置模组资源映射
        /// </summary>
        public void SetMapping(IEnumerable<ModAssetLocationMapping<TMapping>> modAssetLocationMappings, Action<ModAssetLocationMapping<TMapping>, TModAsset> onSetMapping)
        {
            foreach (var modAssetLocationMapping in modAssetLocationMappings)
                if (modAssetDict.TryGetValue(modAssetLocationMapping.ModAssetLocation, out var modAsset))
                {
                    mapDict[modAssetLocationMapping.Mapping] = modAssetLocationMapping.ModAssetLocation;
                    // The callback fires only for mappings that were applied.
                    onSetMapping?.Invoke(modAssetLocationMapping, modAsset);
                }
        }

        /// <summary>
        /// 设置新的映射（未分配映射的模组资源）
        /// </summary>
        public void SetNewMapping(Func<TModAsset, TMapping> getMapping)
        {
            foreach (var (location, modAsset) in modAssetDict)
                if (!mapDict.ContainsValue(location))
                {
                    // getMapping should return distinct keys. A repeated key overwrites the
                    // earlier entry and leaves that earlier asset without a key.
                    var key = getMapping(modAsset);
                    mapDict[key] = location;
                }
        }

        public void OutputMapping(ICollection<ModAssetLocationMapping<TMapping>> mappings)
        {
            // Appends one pair per key to the caller's collection without clearing it first.
            foreach (var (key, value) in mapDict)
                mappings.Add(new ModAssetLocationMapping<TMapping> { Mapping = key, ModAssetLocation = value });
        }
    }
}
