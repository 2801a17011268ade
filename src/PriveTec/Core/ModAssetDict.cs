/*
 * A registry of one mod asset type keyed by ModAssetLocation, filled from mods' asset holders. It
 * raises OnAdded and OnRemoved for each asset so listeners can mirror it. Registering overwrites
 * by location. Unregistering a mod removes every entry whose location belongs to that mod. The
 * non-generic IModAssetDict members cast incoming assets to TModAsset before passing them on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Pool;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源字典
    /// </summary>
    public class ModAssetDict<TModAsset> : IModAssetDict, IEnumerable<TModAsset>
        where TModAsset : IModAsset, new()
    {
        private readonly Dictionary<ModAssetLocation, TModAsset> assetDict = new Dictionary<ModAssetLocation, TModAsset>();
        public Dictionary<ModAssetLocation, TModAsset> AssetDict => assetDict;

        public event Action<ModAssetLocation, TModAsset> OnAdded;
        public event Action<ModAssetLocation, TModAsset> OnRemoved;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool RegisterAllModAssets(IMod mod)
        {
            return RegisterModAssets(mod.AssetHolder.GetAllAssets<TModAsset>());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool RegisterModAssets(IModAssetHolder modAssetHolder)
        {
            return RegisterModAssets(modAssetHolder.GetAllAssets<TModAsset>());
        }

        public bool RegisterModAssets(IEnumerable<TModAsset> modAssets)
        {
            if (modAssets == null)
                return false;
            var ret = false;
            foreach (var item in modAssets)
            {
                // An asset at an already-used location replaces the old one. OnAdded still fires,
                // and no OnRemoved is raised for the replaced asset.
                assetDict[item.Location] = item;
                // The result is true whenever at least one item was enumerated, even if every item
                // only replaced an existing entry.
                ret = true;
                OnAdded?.Invoke(item.Location, item);
            }

            return ret;
        }

        public bool UnregisterModAssets(IEnumerable<TModAsset> modAssets)
        {
            if (modAssets == null)
                return false;
            var ret = false;
            foreach (var item in modAssets)
                if (assetDict.Remove(item.Location))
                {
                    ret = true;
                    OnRemoved?.Invoke(item.Location, item);
                }

            return ret;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool UnregisterAllModAssets(IMod mod)
        {
            return UnregisterAllModAssets(mod.Location);
        }

        public bool UnregisterAllModAssets(ModLocation modLocation)
        {
            // Matching keys are collected first because removing from a Dictionary while
            // enumerating it throws. The pooled list goes back to the pool when the method exits.
            using var pooledObject = ListPool<ModAssetLocation>.Get(out var removeList);
            foreach (var (assetLocation, value) in assetDict)
            {
                // Uses the ModLocation/ModAssetLocation operator, which compares only the mod
                // part, so every asset of that mod matches whatever its GUID.
                if (modLocation == assetLocation)
                    removeList.Add(assetLocation);
            }

            if (removeList.Count <= 0)
                return false;

            foreach (var assetLocation in removeList)
            {
                if (assetDict.Remove(assetLocation, out var modAsset))
                    OnRemoved?.Invoke(assetLocation, modAsset);
            }

            return true;
        }

        public IEnumerator<TModAsset> GetEnumerator()
        {
            foreach (var (_, modAsset) in assetDict)
                yield return modAsset;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool IModAssetDict.RegisterModAssets(IEnumerable<IModAsset> modAssets)
        {
            // Cast runs lazily, so an element that is not TModAsset throws InvalidCastException
            // partway through registration, after the earlier elements have already been added.
            return modAssets != null && RegisterModAssets(modAssets.Cast<TModAsset>());
        }

        bool IModAssetDict.UnregisterModAssets(IEnumerable<IModAsset> modAssets)
        {
            return modAssets != null && UnregisterModAssets(modAssets.Cast<TModAsset>());
        }
    }
}
