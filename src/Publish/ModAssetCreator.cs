/*
 * Editor-side creators that edit an asset and store it on disk. Reset binds the creator to an
 * existing asset, or to none for a new one, and fills the editable name, Guid and icon path. Save
 * creates the folder and asset if needed, writes the description, copies the chosen icon, runs
 * ModAssetCreatorHandleUtil.Save and then OnSave. It then writes the metadata file and calls
 * ResetData so cached runtime data is rebuilt from the saved files. Loading and icon reading go
 * through explicit interface members that forward to the typed methods.
 */
using System;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 指定资源类型的Mod资源创作者
    /// </summary>
    public interface IModAssetCreator<TAsset> : IModAssetCreator where TAsset : IModAsset
    {
        /// <summary>
        /// 加载MOD资源
        /// </summary>
        /// <param name="modAssetFolder">资源文件夹</param>
        /// <param name="modAsset">MOD资源</param>
        /// <returns>是否加载成功</returns>
        bool TryLoadFromFolder(IMod mod, string modAssetFolder, out TAsset modAsset);

        /// <summary>
        /// Default implementation that turns the typed load into the untyped interface call.
        /// </summary>
        bool IModAssetCreator.TryLoadFromFolder(IMod mod, string modAssetFolder, out IModAsset modAsset)
        {
            if (TryLoadFromFolder(mod, modAssetFolder, out TAsset asset))
            {
                modAsset = asset;
                return true;
            }
            modAsset = null;
            return false;
        }
    }

    public interface IModAssetCreatorCloneSupport
    {
        /// <summary>
        /// ModAssetCreator replaces this default through SupportClone.
        /// </summary>
        public bool Support => true;
        /// <summary>
        /// 克隆后调用，用于处理资源和配置
        /// </summary>
        void OnClone();
    }

    /// <summary>
    /// Mod资源Creator
    /// </summary>
    public abstract class ModAssetCreator<TAsset> : IModAssetCreator<TAsset>, IModAssetCreator, IModAssetCreatorCloneSupport, IModAssetBasicEditor where TAsset : ModAssetBase
    {
        /// <summary>
        /// 资源所在的MOD
        /// </summary>
        protected IMod mod;
        /// <summary>
        /// Mod资源
        /// </summary>
        protected TAsset modAsset;

        public IMod Mod => mod;
        public abstract string AssetType { get; }
        public string AssetName
        {
            get;
            set;
        }
        public string AssetGuid
        {
            get;
            set;
        }
        public string IconPath
        {
            get;
            set;
        }

        public Type ModAssetType => typeof(TAsset);

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset(IMod mod, IModAsset modAsset)
        {
            this.mod = mod;
            this.modAsset = modAsset as TAsset;
            // New assets get a placeholder name such as "New SwordAsset" for a type named
            // SwordAsset, plus a fresh Guid.
            if (modAsset == null)
            {
                AssetName = "New " + typeof(TAsset).Name;
                AssetGuid = ModAssetDescription.NewGuid();
                IconPath = null;
            }
            else
            {
                AssetName = modAsset.Metadata.Description.Name;
                AssetGuid = modAsset.Metadata.Description.Guid;
                // Full path of the asset's icon file, or null if it does not exist.
                IconPath = this.modAsset.GetFilePathOrEmpty(ModConst.IconFileName);
            }
            // Attribute-driven reset runs before the subclass OnReset.
            ModAssetCreatorHandleUtil.Reset(this.modAsset, this);
            OnReset();
        }

        /// <summary>
        /// 新的资源
        /// </summary>
        public void NewAssetGuid()
        {
            // Unbinds the asset, so the next Save creates a new folder and asset under the new
            // Guid.
            modAsset = null;
            AssetName = null;
            AssetGuid = ModAssetDescription.NewGuid();
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(AssetGuid))
            {
                AssetGuid = ModAssetDescription.NewGuid();
            }

            // The folder name joins name and Guid with no separator, for example "Sword" plus the
            // Guid; a null AssetName adds nothing.
            var modAssetFolder = this.modAsset == null ? Path.Combine(mod.Folder, AssetName + AssetGuid) : modAsset.Folder;
            if (!Directory.Exists(modAssetFolder))
            {
                Directory.CreateDirectory(modAssetFolder);
            }

            if (modAsset == null)
            {
                modAsset = CreateNewAsset(AssetGuid, modAssetFolder);
            }

            //保存基本信息（Name、Guid、Type）
            if (modAsset.Metadata.Description is IEditableModAssetDescription editableDescription)
            {
                // Written only when the description is editable, which ModAssetDescription is.
                editableDescription.Guid = AssetGuid;
                editableDescription.Name = AssetName;
                editableDescription.Type = AssetType;
            }
            //选择了其他图标时，复制为资源文件夹内的Icon.png
            if (IconPath != ModConst.IconFileName && !string.IsNullOrEmpty(IconPath) && File.Exists(IconPath) && Path.GetFullPath(IconPath) != Path.GetFullPath(modAsset.GetFilePath(ModConst.IconFileName)))
            {
                // Skipped when IconPath is the bare icon file name, empty, missing, or already the
                // target file. Otherwise any existing icon is overwritten.
                File.Copy(IconPath, modAsset.GetFilePath(ModConst.IconFileName), true);
            }


            // Attribute-driven saves, such as LocalFilePathAttribute copying files, run before
            // OnSave.
            ModAssetCreatorHandleUtil.Save(modAsset, this);

            OnSave();

            //保存Metadata文件
            SaveMetadata(modAssetFolder);

            // Clears cached runtime data so the next read uses the files just saved.
            modAsset.ResetData();
        }

        /// <summary>
        /// 保存Metadata文件
        /// </summary>
        /// <param name="modAssetFolder">资源文件夹</param>
        protected virtual void SaveMetadata(string modAssetFolder)
        {
            var metaFile = Path.Combine(modAssetFolder, ModConst.AssetMetadataFileName);
            // JsonUtility serializes the metadata's runtime type; a null result is written as an
            // empty file.
            var content = JsonUtility.ToJson(modAsset.Metadata);
            File.WriteAllText(metaFile, content ?? "");
        }

        /// <summary>
        /// 创建新Mod资源
        /// </summary>
        /// <param name="guid">资源Guid</param>
        /// <param name="modAssetFolder">资源文件夹</param>
        /// <returns>新的Mod资源</returns>
        protected abstract TAsset CreateNewAsset(string guid, string modAssetFolder);

        /// <summary>
        /// 重置
        /// </summary>
        protected abstract void OnReset();

        /// <summary>
        /// 保存
        /// </summary>
        protected abstract void OnSave();

        /// <summary>
        /// 是否支持克隆
        /// </summary>
        protected virtual bool SupportClone => true;

        /// <summary>
        /// The interface's Support is routed to the overridable SupportClone.
        /// </summary>
        bool IModAssetCreatorCloneSupport.Support => SupportClone;


        void IModAssetCreatorCloneSupport.OnClone()
        {
            this.OnClone();
        }
        /// <summary>
        /// 远程下载后这个方法会自动调用，用于处理资源和配置
        /// </summary>
        protected abstract void OnClone();

        bool IModAssetCreator<TAsset>.TryLoadFromFolder(IMod mod, string modAssetFolder, out TAsset modAsset)
        {
            return TryLoadFromFolder(mod, modAssetFolder, out modAsset);
        }

        /// <summary>
        /// 详细类加载方式
        /// </summary>
        /// <param name="mod">Mod</param>
        /// <param name="modAssetFolder">资源文件夹</param>
        /// <param name="modAsset">Mod资源</param>
        /// <returns>是否加载成功</returns>
        protected abstract bool TryLoadFromFolder(IMod mod, string modAssetFolder, out TAsset modAsset);

        IModAsset IModAssetCreator.ModAsset => modAsset;

        Sprite IModAssetCreator.LoadIcon(IModAsset modAsset, out string iconPath)
        {
            iconPath = null;
            // Assets that are not ModAssetBase give no icon and a null path.
            if (modAsset is not ModAssetBase modAssetBase)
            {
                return null;
            }

            return this.LoadIcon(modAssetBase, out iconPath);
        }

        /// <summary>
        /// 读取图标
        /// </summary>
        public Sprite LoadIcon(ModAssetBase modAsset, out string iconPath)
        {
            //如果没写，默认读文件夹内Icon.png
            if (string.IsNullOrEmpty(modAsset.Metadata.Description.IconName))
            {
                // iconPath points at the default icon file even when it is missing, and the sprite
                // is then null.
                iconPath = modAsset.GetFilePath(ModConst.IconFileName);
                return modAsset.LoadIcon(ModConst.IconFileName);
            }
            // If a named icon is set, it is tried first; the default icon file is used only if
            // that fails to load.
            var sprite = modAsset.LoadIcon(modAsset.Metadata.Description.IconName);
            if (sprite)
            {
                iconPath = modAsset.GetFilePath(modAsset.Metadata.Description.IconName);
                return sprite;
            }
            else
            {
                iconPath = modAsset.GetFilePath(ModConst.IconFileName);
                return modAsset.LoadIcon(ModConst.IconFileName);
            }
        }
    }
}
