/*
 * Represents a mod loaded from a local folder, whose location pairs the local channel id with its
 * metadata UID. Each Load disposes the previous asset holder's loaded assets and builds a new
 * holder that rescans the folder.
 */
namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 从本地文件夹加载的模组
    /// </summary>
    public sealed class Mod : ModBase<ModBasicMetadata>
    {
        private ModAssetHolder assetHolder;

        public override ModLocation Location => new ModLocation(ModConst.LocalChannelId, metadata.UID);

        public override IModAssetHolder AssetHolder => assetHolder;

        public override void Load(string folder)
        {
            base.Load(folder);
            assetHolder?.Dispose();
            assetHolder = new ModAssetHolder(this);
        }
    }
}
