/*
 * Shared constants: the channel id used for local mods and the folder and file names used for
 * settings, metadata and icons.
 */
namespace ModFrameworkNs.Publish
{
    public static class ModConst
    {
        public const byte LocalChannelId = 1;

        public const string ModSettingFolder = "ModSettings";
        public const string ModSettingFileName = "Settings.json";
        public const string ModLoadSettingFileName = "LoadSettings.json";
        public const string MetadataFileName = "metadata.json";
        public const string AssetMetadataFileName = "assetmetadata.json";
        public const string IconFileName = "Icon.png";
    }
}
