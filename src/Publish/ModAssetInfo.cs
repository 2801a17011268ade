/*
 * Holds only the given metadata; creator, mod and folder stay unset until Init is called.
 */
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// Mod资源信息，移除实例化、自定义等方法
    /// </summary>
    public sealed class ModAssetInfo : ModAssetBase<ModAssetBasicMetadata>
    {
        public ModAssetInfo(ModAssetBasicMetadata metadata)
        {
            this.metadata = metadata;
        }
    }
}
