/*
 * Keeps a process-wide registry of mod asset creators that are found by reflection and indexed
 * four ways: by defining assembly, by asset type string, by concrete creator type, and by the mod
 * asset type each creator reports. The static constructor scans this class's own assembly, so the
 * first use of any member triggers that scan. Further assemblies are added through
 * RegisterAssembly. Lookups are plain dictionary reads, and the typed overloads also check that
 * the stored creator implements the requested interface before returning it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public class ModAssetCreatorFactory
    {
        /// <summary>
        /// Keyed by scanned assembly. An assembly is added even when it yields no creators, and
        /// that entry is what stops it from being scanned twice.
        /// </summary>
        private static readonly Dictionary<Assembly, List<IModAssetCreator>> creatorDict = new Dictionary<Assembly, List<IModAssetCreator>>();
        /// <summary>
        /// Later registrations with the same asset type string overwrite earlier ones. For example,
        /// if two creators both report AssetType "x", only the one met later in GetTypes order
        /// stays here, although both remain in creatorDict's list.
        /// </summary>
        private static readonly Dictionary<string, IModAssetCreator> creatorDictByAssetType = new Dictionary<string, IModAssetCreator>();
        private static readonly Dictionary<Type, IModAssetCreator> creatorDictByType = new Dictionary<Type, IModAssetCreator>();
        /// <summary>
        /// Maps the mod asset type that a creator reports to that creator. As with the other
        /// indexes, a duplicate key keeps the last creator registered.
        /// </summary>
        private static readonly Dictionary<Type, IModAssetCreator> creatorDictByModAssetType = new Dictionary<Type, IModAssetCreator>();

        static ModAssetCreatorFactory()
        {
            RegisterAssembly(typeof(ModAssetCreatorFactory).Assembly);
        }

        /// <summary>
        /// Private constructor: the factory is used only through its static members.
        /// </summary>
        private ModAssetCreatorFactory()
        {
        }


        public static IEnumerable<string> GetAssetTypes()
        {
            // Returns the dictionary's live key view, so it reflects later registrations.
            // Enumerating it while RegisterAssembly adds keys throws InvalidOperationException.
            return creatorDictByAssetType.Keys;
        }

        /// <summary>
        ///     获取模组资源创造器
        /// </summary>
        /// <param name="assetType"></param>
        /// <param name="modAssetCreator"></param>
        /// <returns></returns>
        public static bool TryGetModAssetCreator(string assetType, out IModAssetCreator modAssetCreator)
        {
            return creatorDictByAssetType.TryGetValue(assetType, out modAssetCreator);
        }

        /// <summary>
        ///     获取模组资源创造器
        /// </summary>
        /// <param name="assetType"></param>
        /// <param name="modAssetCreator"></param>
        /// <typeparam name="TAsset"></typeparam>
        /// <returns></returns>
        public static bool TryGetModAssetCreator<TAsset>(string assetType, out IModAssetCreator<TAsset> modAssetCreator)
            where TAsset : IModAsset
        {
            // Succeeds only if the string is registered and the creator found there also
            // implements IModAssetCreator<TAsset>. A creator registered under that string for
            // another asset type gives false.
            if (creatorDictByAssetType.TryGetValue(assetType, out var result))
                if (result is IModAssetCreator<TAsset> newCreator)
                {
                    modAssetCreator = newCreator;
                    return true;
                }

            modAssetCreator = null;
            return false;
        }

        public static bool TryGetModAssetCreatorByAsset<TAsset>(out IModAssetCreator<TAsset> modAssetCreator)
            where TAsset : IModAsset
        {
            // Matches typeof(TAsset) exactly, so a creator registered for a derived asset type is
            // not found when asking with its base type.
            if (creatorDictByModAssetType.TryGetValue(typeof(TAsset), out var result))
                if (result is IModAssetCreator<TAsset> newCreator)
                {
                    modAssetCreator = newCreator;
                    return true;
                }

            modAssetCreator = null;
            return false;
        }

        /// <summary>
        ///     获取模组资源创造器
        /// </summary>
        /// <param name="modAssetCreator"></param>
        /// <typeparam name="TModAssetCreator"></typeparam>
        /// <returns></returns>
        public static bool TryGetModAssetCreator<TModAssetCreator>(out TModAssetCreator modAssetCreator)
        {
            // The key is the creator's concrete runtime type, so asking with an interface or base
            // class returns false even when a matching creator exists.
            if (creatorDictByType.TryGetValue(typeof(TModAssetCreator), out var result))
                if (result is TModAssetCreator newCreator)
                {
                    modAssetCreator = newCreator;
                    return true;
                }

            modAssetCreator = default;
            return false;
        }

        public static void RegisterAssembly(Assembly assembly)
        {
            if (creatorDict.TryGetValue(assembly, out _))
                return;

            var creators = new List<IModAssetCreator>();
            // The entry is stored before the scan, so a repeat call for the same assembly returns
            // at once even if this scan stops partway.
            creatorDict[assembly] = creators;
            var interfaceType = typeof(IModAssetCreator);
            var types = assembly.GetTypes();
            foreach (var type in types)
                if (!type.IsAbstract && !type.IsGenericType && interfaceType.IsAssignableFrom(type))
                    try
                    {
                        if (Activator.CreateInstance(type) is not IModAssetCreator creator)
                            continue;

                        // A creator without an asset type is dropped entirely and appears in no
                        // index.
                        if (creator.AssetType == null)
                            continue;

                        creators.Add(creator);
                        creatorDictByAssetType[creator.AssetType] = creator;
                        creatorDictByType[creator.GetType()] = creator;
                        creatorDictByModAssetType[creator.ModAssetType] = creator;
                    }
                    catch (Exception e)
                    {
                        // A failing type is logged and skipped, and scanning continues with the
                        // remaining types.
                        Debug.LogError($"创建模组资源创造器[{type.FullName}]失败, {e}");
                    }
        }
    }
}
