/*
 * Writable counterpart of the asset description, covering name, guid, type, icon name and a
 * mutable list of dependency locations.
 */
using System.Collections.Generic;

namespace ModFrameworkNs.Publish
{
    public interface IEditableModAssetDescription
    {
        string Name { get; set; }
        string Guid { get; set; }
        string Type { get; set; }
        string IconName { get; set; }
        List<ModLocation> Dependency { get; set; }
    }
}
