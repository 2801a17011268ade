/*
 * Exposes a loaded mod: its location, icon, folder, metadata and asset holder; GetTags fills a
 * list the caller supplies instead of returning one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public interface IMod
    {
        ModLocation Location { get; }
        Sprite Icon { get; }
        string Folder { get; }
        IModMetadata Metadata { get; }
        IModAssetHolder AssetHolder { get; }
        void GetTags(List<string> outputTags);
    }
}
