/*
 * Base for a loaded mod. Its location, folder, metadata and asset holder come from subclasses. The
 * icon is loaded lazily from the icon file in the mod folder, and if that is missing, from the
 * first asset info held. GetTags merges the mod's own tags with the types of its assets, without
 * duplicates. The generic subclass reads typed metadata from the folder's metadata file and can
 * reload it from the same folder.
 */
namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// Mod的基类
    /// </summary>
    public abstract class ModBase : IMod
    {
        public abstract ModLocation Location { get; }

        public abstract string Folder { get; }

        public abstract IModMetadata Metadata { get; }

        public abstract IModAssetHolder AssetHolder { get; }

        protected UnityEngine.Sprite icon;

        public UnityEngine.Sprite Icon
        {
            get
            {
                // A null result is not cached, so the load is tried again on each access.
                if (icon == null)
                {
                    icon = LoadIcon();
                }
                return icon;
            }
        }

        protected string iconPath;
        public string IconPath => iconPath;

        UnityEngine.Sprite LoadIcon()
        {
            var iconFilePath = System.IO.Path.Combine(Folder, ModConst.IconFileName);
            if (!System.IO.File.Exists(iconFilePath))
            {
                // With no icon file, the mod borrows the icon and icon path of its first asset
                // info.
                if (AssetHolder != null)
                {
                    var modAssetInfo = AssetHolder.GetFirstModAssetInfo();
                    if (modAssetInfo != null)
                    {
                        var sp = modAssetInfo.Icon;
                        iconPath = modAssetInfo.IconPath;
                        return sp;
                    }
                }
                return null;
            }
            // iconPath is set only when the file exists. This texture is neither point-filtered
            // nor tracked for disposal.
            var bytes = System.IO.File.ReadAllBytes(iconFilePath);
            iconPath = iconFilePath;
            var texture = new UnityEngine.Texture2D(2, 2);
            UnityEngine.ImageConversion.LoadImage(texture, bytes);
            return UnityEngine.Sprite.Create(texture, new(0, 0, texture.width, texture.height),
                new(0.5f, 0.5f));
        }

        public void GetTags(System.Collections.Generic.List<string> outputTags)
        {
            // The set removes duplicates across both sources while keeping the order of first
            // appearance. Example: tags ["RPG","Weapon"] and asset types "Weapon" and "Skin" add
            // RPG, Weapon, Skin. Entries already in outputTags are not checked.
            System.Collections.Generic.HashSet<string> addedTags = new();
            var selfTags = Metadata.Tags;

            if (selfTags != null && selfTags.Length > 0)
            {
                foreach (var tag in selfTags)
                {
                    if (addedTags.Add(tag))
                    {
                        outputTags.Add(tag);
                    }
                }
            }

            // AssetHolder must not be null here, unlike in LoadIcon.
            foreach (var assetInfo in AssetHolder.GetAllAssetInfos())
            {
                if (addedTags.Add(assetInfo.AssetType))
                {
                    outputTags.Add(assetInfo.AssetType);
                }
            }
        }
    }

    /// <summary>
    /// 可加载Mod的基类
    /// </summary>
    public abstract class ModBase<TMetadata> : ModBase where TMetadata : ModBasicMetadata, new()
    {
        protected TMetadata metadata;

        public TMetadata GenericMetadata => metadata;

        protected string folder;

        public sealed override string Folder => folder;

        public sealed override IModMetadata Metadata => metadata;

        public virtual void Load(string folder)
        {
            this.folder = folder;
            //读取文件夹内的metadata.json
            var metadataPath = System.IO.Path.Combine(folder, ModConst.MetadataFileName);
            // The second result of LoadData is discarded.
            metadata = ModBasicMetadata.LoadData<TMetadata>(metadataPath, out _);
        }

        public void Reload()
        {
            // Needs an earlier Load, because it reuses the stored folder.
            Load(folder);
        }
    }
}
