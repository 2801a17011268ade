/*
 * Editable basic fields of an asset: name, guid and icon path.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModAssetBasicEditor
    {
        public string AssetName { get; set; }
        public string AssetGuid { get; set; }
        public string IconPath { get; set; }
    }
}
