/*
 * Adds typed metadata to the asset base and nests a creator for it. To create an asset, the
 * creator builds fresh metadata with the new Guid and the creator's AssetType, sets it, then runs
 * Init. To load one, it reads the metadata JSON from the folder, rejects it if invalid, and hands
 * the asset to OnTryLoad. The creator's file helpers all act on its current modAsset through
 * ModAssetCreatorHandleUtil, and SaveIcon writes the icon PNG into that asset's folder.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源
    /// </summary>
    public abstract class ModAssetBase<TAssetMetadata> : ModAssetBase where TAssetMetadata : ModAssetBasicMetadata, new()
    {
        #region Data Part


        /// <summary>
        /// 源数据，用于配置MOD内容
        /// </summary>
        protected TAssetMetadata metadata;

        /// <summary>
        /// Sealed so the untyped Metadata always returns the typed field.
        /// </summary>
        public sealed override IModAssetMetadata Metadata => metadata;

        public TAssetMetadata GenericMetadata => metadata;
        /// <summary>
        /// 设置资源元数据
        /// </summary>
        public void SetMetadata(TAssetMetadata metadata)
        {
            // Must come before Init, which reads Metadata.Description.Guid.
            this.metadata = metadata;
        }

        #endregion

        /// <summary>
        /// 模组资源Creator
        /// </summary>
        public abstract class ModAssetCreatorTM<TAsset> : ModAssetCreator<TAsset>
            where TAsset : ModAssetBase<TAssetMetadata>, new()
        {
            /// <summary>
            /// 创建新的MOD资源
            /// </summary>
            protected override TAsset CreateNewAsset(string modAssetGuid, string modAssetFolder)
            {
                // Name starts as null; ModAssetCreator.Save writes the real name through
                // IEditableModAssetDescription right after this returns.
                TAsset modAsset = new();
                var metadata = new TAssetMetadata
                {
                    Description = new() { Name = null, Guid = modAssetGuid, Type = AssetType }
                };
                modAsset.SetMetadata(metadata);
                modAsset.Init(this, mod, modAssetFolder);
                return modAsset;
            }

            /// <summary>
            /// 详细类加载方式
            /// </summary>
            /// <param name="mod">Mod</param>
            /// <param name="modAssetFolder">资源文件夹</param>
            /// <param name="modAsset">Mod资源</param>
            /// <returns>是否加载成功</returns>
            protected sealed override bool TryLoadFromFolder(IMod mod, string modAssetFolder, out TAsset modAsset)
            {
                // Returns false with modAsset null if the folder or metadata file is missing, or
                // if the metadata fails IsValid.
                modAsset = null;

                if (!Directory.Exists(modAssetFolder))
                {
                    return false;
                }
                var metaFile = Path.Combine(modAssetFolder, ModConst.AssetMetadataFileName);
                if (!File.Exists(metaFile))
                {
                    return false;
                }
                var json = File.ReadAllText(metaFile, Encoding.UTF8);
                var metadata = DeserializeMetadata(json);
                // The pattern also rejects null, for example when the JSON does not deserialize.
                if (metadata is not { IsValid: true })
                {
                    return false;
                }

                modAsset = new();

                modAsset.SetMetadata(metadata);

                // Subclasses override OnTryLoad to read more data; by default the load is
                // accepted.
                return this.OnTryLoad(mod, modAssetFolder, modAsset);
            }

            /// <summary>
            /// 反序列化MetaData
            /// </summary>
            /// <param name="json">json</param>
            /// <returns>Metadata</returns>
            protected virtual TAssetMetadata DeserializeMetadata(string json)
            {
                // Override to parse metadata that JsonUtility cannot handle.
                return UnityEngine.JsonUtility.FromJson<TAssetMetadata>(json);
            }
            protected virtual bool OnTryLoad(IMod mod, string modAssetFolder, TAsset modAsset)
            {
                return true;
            }

            /// <summary>
            /// These helpers use the creator's current modAsset, which is null for a new asset
            /// until Save creates it.
            /// </summary>
            public void GetFileNames(string searchPattern, System.Collections.Generic.ICollection<string> fileNames)
            {
                ModAssetCreatorHandleUtil.GetFileNames(modAsset, searchPattern, fileNames);
            }

            public bool IsValidPath(string path)
            {
                return ModAssetCreatorHandleUtil.IsValidPath(modAsset, path);
            }

            public bool IsValidPath(string path, string extName)
            {
                return ModAssetCreatorHandleUtil.IsValidPath(modAsset, path, extName);
            }

            public bool IsValidPath(string path, FileExType fileExType)
            {
                return ModAssetCreatorHandleUtil.IsValidPath(modAsset, path, fileExType);
            }

            /// <summary>
            /// 获取文件名
            /// </summary>
            public string GetExistFileNameOrDefault(string existFileName, string defaultFileName = null)
            {
                return ModAssetCreatorHandleUtil.GetExistFileNameOrDefault(modAsset, existFileName, defaultFileName);
            }

            public string GetExistFilePathOrEmpty(string existFileName)
            {
                return ModAssetCreatorHandleUtil.GetExistFilePathOrEmpty(modAsset, existFileName);
            }

            /// <summary>
            /// 复制文件并返回新的路径
            /// </summary>
            public string CopyFileToLocal(string currentPath, string fileName)
            {
                return ModAssetCreatorHandleUtil.CopyFileToLocal(modAsset, currentPath, fileName);
            }

            public string TryCopyFileToLocal(string currentPath, string fileName)
            {
                return ModAssetCreatorHandleUtil.TryCopyFileToLocal(modAsset, currentPath, fileName);
            }

            public string CopyFileToLocalByFileName(string currentPath, string oldPath)
            {
                return ModAssetCreatorHandleUtil.CopyFileToLocalByFileName(modAsset, currentPath, oldPath);
            }

            public string CopyFileToLocalByFileName(string currentPath)
            {
                return ModAssetCreatorHandleUtil.CopyFileToLocalByFileName(modAsset, currentPath);
            }

            public string TryCopyFileToLocalByFileName(string currentPath, out string fileName)
            {
                return ModAssetCreatorHandleUtil.TryCopyFileToLocalByFileName(modAsset, currentPath, out fileName);
            }

            #region Save Part

            /// <summary>
            /// 保存预览图标
            /// </summary>
            public void SaveIcon(RenderTexture originalTexture)
            {
                // Scales the source to 32x32 RGBA32 through a temporary RenderTexture, then saves
                // it as PNG. Both temporary textures are destroyed. LoadIcon later scales this
                // 32x32 image up to 64x64.
                RenderTexture temp = new(32, 32, 24);
                RenderTexture.active = temp;
                Graphics.Blit(originalTexture, temp);
                Texture2D iconTexture = new(32, 32, TextureFormat.RGBA32, false);
                iconTexture.ReadPixels(new Rect(0, 0, 32, 32), 0, 0);
                iconTexture.Apply();
                iconTexture.filterMode = FilterMode.Point;
                RenderTexture.active = null;
                temp.Release();
                UnityEngine.Object.DestroyImmediate(temp, true);
                SaveIcon(iconTexture);
                UnityEngine.Object.DestroyImmediate(iconTexture, true);
            }

            /// <summary>
            /// 保存预览图标
            /// </summary>
            public void SaveIcon(Texture2D texture2D)
            {
                // Null or destroyed textures are ignored. The PNG goes to the icon file in
                // modAsset's folder, so modAsset must already exist.
                if (!texture2D) return;
                var pngData = texture2D.EncodeToPNG();
                File.WriteAllBytes(modAsset.GetFilePath(ModConst.IconFileName), pngData);
            }

            #endregion
        }
    }
}
