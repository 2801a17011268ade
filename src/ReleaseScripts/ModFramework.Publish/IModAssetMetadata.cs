/*
 * Wraps an asset description with a flag saying whether the metadata is valid.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModAssetMetadata
    {
        IModAssetDescription Description { get; }
        bool IsValid { get; }
    }
}
