/*
 * Describes one asset inside a mod, identified by an asset location; Init binds it to its creator,
 * owning mod and folder, and Dispose releases it.
 */
using System;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public interface IModAsset : IDisposable
    {
        ModAssetLocation Location { get; }
        IModAssetMetadata Metadata { get; }
        Sprite Icon { get; }
        string Folder { get; }
        void Init(IModAssetCreator modAssetCreator, IMod mod, string folder);
    }
}
