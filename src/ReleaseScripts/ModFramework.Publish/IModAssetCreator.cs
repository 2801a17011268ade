/*
 * Builds and edits one asset of a given type for a mod: Reset points it at a mod and asset,
 * NewAssetGuid and Save change and persist it, and TryLoadFromFolder reads an asset back from a
 * folder.
 */
using System;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public interface IModAssetCreator
    {
        string AssetType { get; }
        Type ModAssetType { get; }
        IMod Mod { get; }
        IModAsset ModAsset { get; }
        /// <summary>
        /// Returns the icon and reports the path it came from through iconPath.
        /// </summary>
        Sprite LoadIcon(IModAsset modAsset, out string iconPath);
        void Reset(IMod mod, IModAsset modAsset);
        void NewAssetGuid();
        void Save();

        bool TryLoadFromFolder(IMod mod, string modAssetFolder, out IModAsset modAsset);
    }
}
