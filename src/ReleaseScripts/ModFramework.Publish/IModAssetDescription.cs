/*
 * Read-only description of an asset: name, guid, type string, icon name and the mod locations it
 * depends on.
 */
using System.Collections.Generic;

namespace ModFrameworkNs.Publish
{
    public interface IModAssetDescription
    {
        string Name { get; }
        string Guid { get; }
        string Type { get; }
        string IconName { get; }
        IReadOnlyList<ModLocation> Dependency { get; }
    }
}
