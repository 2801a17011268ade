/*
 * Base for every mod asset: it holds the owning mod, the asset's folder, its metadata and the
 * creator that made or loaded it. Init must run once before most members are usable, because it
 * stores these and builds the asset's location from the mod location and the metadata Guid. Unity
 * objects the asset loads can be registered in loadedObjects, and Dispose destroys any that are
 * still alive. The second partial turns file names into paths under the asset folder, reads and
 * writes JSON, and decodes images into point-filtered textures. Some image loaders scale the
 * result to a fixed size on the GPU, and the sprite loaders wrap those textures.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// Mod资源基类
    /// </summary>
    public abstract partial class ModAssetBase : IModAsset,System.IDisposable
    {
        /// <summary>
        /// 元数据
        /// </summary>
        public abstract IModAssetMetadata Metadata { get; }

        /// <summary>
        /// 所在的Mod
        /// </summary>
        protected IMod mod;

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public IMod Mod => mod;

        /// <summary>
        /// 资源名称
        /// </summary>
        public string AssetName => Metadata?.Description?.Name;

        /// <summary>
        /// 资源GUID
        /// </summary>
        public string AssetGuid => Metadata?.Description?.Guid;

        /// <summary>
        /// 资源类型
        /// </summary>
        public string AssetType => Metadata?.Description?.Type;

        /// <summary>
        /// 资源Creator
        /// </summary>
        protected IModAssetCreator modAssetCreator;

        /// <summary>
        /// Cache for the lazily loaded icon, filled by the Icon getter.
        /// </summary>
        protected UnityEngine.Sprite icon;

        /// <summary>
        /// 储存这个ModAsset加载的资源，如Texture等，在Dispose时自动释放
        /// </summary>
        protected readonly HashSet<UnityEngine.Object> loadedObjects = new();

        protected ModAssetLocation location;
        public ModAssetLocation Location => location;

        /// <summary>
        /// 文件路径
        /// </summary>
        protected string folder;
        public string Folder => folder;
        protected string iconPath;
        /// <summary>
        /// The creator loads the icon and also fills iconPath. With no creator the icon stays null
        /// and the load is tried again on every access. Unity's overloaded null check also reloads
        /// a sprite that has been destroyed.
        /// </summary>
        public UnityEngine.Sprite Icon
        {
            get
            {
                if (icon == null)
                {
                    icon = modAssetCreator?.LoadIcon(this,out iconPath);
                }
                return icon;
            }
        }
        /// <summary>
        /// Reads Icon first so the lazy load has set iconPath; without that access the path would
        /// still be null.
        /// </summary>
        public string IconPath{
            get{
                var _=Icon;
                return iconPath;
            }
        }

        /// <summary>
        /// Metadata and its Description must already be set, for example by SetMetadata, because
        /// the location is built from the Guid. Exceptions from OnInit are only logged, so the
        /// fields stay assigned even if subclass setup fails.
        /// </summary>
        public void Init(IModAssetCreator modAssetCreator, IMod mod, string folder)
        {
            this.mod = mod;
            this.modAssetCreator = modAssetCreator;
            this.folder = folder;
            this.location = new ModAssetLocation(mod.Location, Metadata.Description.Guid);
            try
            {
                OnInit();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// 释放MOD资源
        /// </summary>
        public void Dispose()
        {
            // OnDispose runs before the registered objects are destroyed, so subclasses can still
            // use them. A failure there is logged and cleanup carries on.
            try
            {
                OnDispose();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError($"资源释放失败：{e}");
            }
            foreach (var obj in loadedObjects)
            {
                // Unity's bool conversion skips objects that were already destroyed elsewhere.
                if (obj)
                {
                    // Passing true also allows destroying objects that are assets.
                    UnityEngine.Object.DestroyImmediate(obj, true);
                }
            }
            loadedObjects.Clear();
        }

        /// <summary>
        /// Hook called at the end of Init.
        /// </summary>
        protected virtual void OnInit() { }

        /// <summary>
        /// Hook called first in Dispose.
        /// </summary>
        protected virtual void OnDispose() { }

        /// <summary>
        /// 重置配置
        /// </summary>
        public virtual void ResetData() { }

        /// <summary>
        /// 注册Unity的Object类型，使其在此MOD资源释放时自动释放其资源
        /// </summary>
        /// <param name="obj">object</param>
        public TObject RegisterObject<TObject>(TObject obj, bool register) where TObject : UnityEngine.Object
        {
            // With register false the object is returned without being tracked. A null or already
            // destroyed object is never added, because Unity's == treats destroyed objects as
            // null.
            if (!register)
            {
                return obj;
            }
            if (obj == null)
            {
                return obj;
            }
            loadedObjects.Add(obj);
            return obj;
        }

        /// <summary>
        /// 注册Unity的Object类型，使其在此MOD资源释放时自动释放其资源
        /// </summary>
        /// <param name="obj">object</param>
        public TObject RegisterObject<TObject>(TObject obj) where TObject : UnityEngine.Object
        {
            if (obj == null)
            {
                return obj;
            }
            loadedObjects.Add(obj);
            return obj;
        }

        /// <summary>
        ///  注销Unity的Object类型，使其在此MOD资源释放时不再自动释放
        /// </summary>
        public void UnregisterObject(UnityEngine.Object obj)
        {
            // Only stops tracking; the object is not destroyed and the caller now owns it.
            loadedObjects.Remove(obj);
        }

        /// <summary>
        /// 释放Unity的Object类型
        /// </summary>
        public TObject DestroyObject<TObject>(UnityEngine.Object obj)
            where TObject : UnityEngine.Object
        {
            // Every path returns null, so a caller can write `field = DestroyObject<T>(field)` to
            // clear its reference.
            if (!obj)
            {
                return null;
            }
            // Removed from the set first, so Dispose will not try to destroy it again.
            loadedObjects.Remove(obj);
            if (!obj)
            {
                return null;
            }
            UnityEngine.Object.DestroyImmediate(obj, true);
            return null;
        }

        public void DestroyObject(ref UnityEngine.Object obj)
        {
            // Unity's == is also true for destroyed objects, so a dead reference is just cleared
            // and the set is left as it is.
            if (obj == null)
            {
                obj = null;
                return;
            }
            loadedObjects.Remove(obj);
            if (!obj)
            {
                return;
            }
            UnityEngine.Object.DestroyImmediate(obj, true);
            obj = null;
        }

        /// <summary>
        /// Same as the non-generic ref overload, but it keeps the caller's variable typed.
        /// </summary>
        public void DestroyObject<TObject>(ref TObject obj)
            where TObject : UnityEngine.Object
        {
            if (obj == null)
            {
                obj = null;
                return;
            }
            loadedObjects.Remove(obj);
            if (!obj)
            {
                return;
            }
            UnityEngine.Object.DestroyImmediate(obj, true);
            obj = null;
        }
    }

    /// <summary>
    /// 资源辅助方法
    /// </summary>
    public abstract partial class ModAssetBase
    {
        #region File & Folder Part

        /// <summary>
        /// 获取文件路径
        /// </summary>
        public string GetFilePath(string fileName)
        {
            // Empty or null names give null. If the name is rooted, Path.Combine returns it
            // unchanged instead of joining it to the folder.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            return Path.Combine(folder, fileName);
        }
        /// <summary>
        /// 获取文件路径，文件不存在返回null
        /// </summary>
       public  string GetFilePathOrEmpty(string fileName){
            // fileName must not be null, since Path.Combine throws on null. A missing file gives
            // null.
            var path=Path.Combine(folder,fileName);
            if(!File.Exists(path)){
                return null;
            }
            return path;
        }
        /// <summary>
        /// 传入绝对路径，返回相对Mod文件夹的路径，开头没有\或/
        /// </summary>
        public string ToLocalFilePath(string path)
        {
            // Example: with mod.Folder "C:\Mods\A", the input "C:\Mods\A\Sword\icon.png" becomes
            // "\Sword\icon.png" after Replace and "Sword\icon.png" after the first separator is
            // cut. A path equal to the mod folder gives "". A path outside the mod folder comes
            // back as its full path.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            path = Path.GetFullPath(path);
            var modFolder = System.IO.Path.GetFullPath(mod.Folder);
            path = path.Replace(modFolder, "");
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            if (path.StartsWith("\\") || path.StartsWith("/"))
            {
                path = path[1..];
            }
            return path;
        }

        public bool HasFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // Names with a colon and rooted names are refused, so only paths relative to the asset
            // folder are checked.
            if (fileName.Contains(":") || Path.IsPathRooted(fileName))
            {
                return false;
            }
            return File.Exists(Path.Combine(folder, fileName));
        }

        /// <summary>
        /// Returns default, which is null for reference types, when the name is empty or the file
        /// is missing. Otherwise the UTF-8 text is parsed with JsonUtility.
        /// </summary>
        public T FromJsonFile<T>(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return default;
            }
            var filePath = Path.Combine(folder, fileName);
            if (!File.Exists(filePath))
            {
                return default;
            }
            var json = File.ReadAllText(filePath, System.Text.Encoding.UTF8);
            var obj = UnityEngine.JsonUtility.FromJson<T>(json);
            return obj;
        }

        public void ToJsonFile(string fileName, object obj)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            var filePath = Path.Combine(folder, fileName);
            // A null object is written as "{}", so the file still exists and reads back as an
            // object with default fields.
            if (obj != null)
            {
                var json = UnityEngine.JsonUtility.ToJson(obj);
                File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);
            }
            else
            {
                File.WriteAllText(filePath, "{}", System.Text.Encoding.UTF8);
            }
        }
        #endregion

        #region ResourcesLoad Part

        /// <summary>
        /// 读取图片
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>图片文件</returns>
        public Texture2D LoadImage(string fileName)
        {
            // The texture is not added to loadedObjects, so the caller must destroy or register
            // it.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            var filePath = Path.Combine(folder, fileName);
            if (!File.Exists(filePath))
            {
                return null;
            }
            var bytes = File.ReadAllBytes(filePath);
            // The 2x2 size is only a placeholder; ImageConversion.LoadImage resizes the texture to
            // the decoded image.
            var texture = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture, bytes);
            texture.filterMode = FilterMode.Point;
            return texture;
        }

        /// <summary>
        /// 读取图片，如果不存在，则生成新的图片，如果读取成功大小不一致，则对图片进行缩放
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="defaultTexture">默认值，如果不存在读取默认值，如果不写默认值则生成新的贴图（为空）</param>
        /// <returns>图片文件</returns>
        public Texture2D LoadOrCreateImage(string fileName, int width, int height, Texture2D defaultTexture = null)
        {
            // width and height are used only for a blank texture or for scaling. defaultTexture is
            // returned as it is, without scaling.
            if (string.IsNullOrEmpty(fileName))
            {
                if (!defaultTexture)
                {
                    return new Texture2D(width, height);
                }
                else
                {
                    return defaultTexture;
                }
            }
            var filePath = Path.Combine(folder, fileName);
            if (!File.Exists(filePath))
            {
                if (!defaultTexture)
                {
                    return new Texture2D(width, height);
                }
                else
                {
                    return defaultTexture;
                }
            }
            var bytes = File.ReadAllBytes(filePath);
            var texture = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture, bytes);
            texture.filterMode = FilterMode.Point;
            //调整贴图大小
            if (texture.width != width || texture.height != height)
            {
                // ResizeTexture returns a new texture, so the decoded original is destroyed.
                // Example: a 128x64 file asked for at 64x64 gives a new 64x64 texture, and the
                // 128x64 one is freed.
                var origTexture = texture;
                texture = ResizeTexture(texture, width, height);
                UnityEngine.Object.DestroyImmediate(origTexture, true);
            }
            return texture;
        }

        /// <summary>
        /// 读取图片，如果不存在，则返回默认值，如果读取成功大小不一致，则对图片进行缩放
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="defaultTexture">默认值，文件不存在时返回</param>
        /// <returns>图片文件</returns>
        public Texture2D LoadFixedSizeImage(string fileName, int width, int height, Texture2D defaultTexture = null)
        {
            // Unlike LoadOrCreateImage, a missing file returns defaultTexture, which may be null,
            // and no blank texture is created.
            if (string.IsNullOrEmpty(fileName))
            {
                return defaultTexture;
            }
            var filePath = Path.Combine(folder, fileName);
            if (!File.Exists(filePath))
            {
                return defaultTexture;
            }
            var bytes = File.ReadAllBytes(filePath);
            var texture = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture, bytes);
            texture.filterMode = FilterMode.Point;
            //调整贴图大小
            if (texture.width != width || texture.height != height)
            {
                var origTexture = texture;
                texture = ResizeTexture(texture, width, height);
                UnityEngine.Object.DestroyImmediate(origTexture, true);
            }
            return texture;
        }

        /// <summary>
        /// Scales on the GPU: it blits into a temporary RenderTexture of the target size, then
        /// ReadPixels copies the active render target into a new texture of the source format. The
        /// active target is cleared and the temporary texture is released and destroyed. The
        /// original is not touched, and the caller owns both textures.
        /// </summary>
        public static Texture2D ResizeTexture(Texture2D originalTexture, int width, int height)
        {
            var temp = new RenderTexture(width, height, 24);
            RenderTexture.active = temp;
            UnityEngine.Graphics.Blit(originalTexture, temp);
            Texture2D resizedTexture = new(width, height, originalTexture.format, false);
            resizedTexture.ReadPixels(new(0, 0, width, height), 0, 0);
            resizedTexture.Apply();
            resizedTexture.filterMode = FilterMode.Point;
            RenderTexture.active = null;
            temp.Release();
            UnityEngine.Object.DestroyImmediate(temp, true);
            return resizedTexture;
        }

        /// <summary>
        /// Icons are always scaled to 64x64. defaultSprite is returned when the file is missing or
        /// the name is empty.
        /// </summary>
        public Sprite LoadIcon(string fileName, Sprite defaultSprite = null)
        {
            return LoadFixedSizeSprite(fileName, 64, 64, defaultSprite);
        }

        /// <summary>
        /// 读取精灵
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>精灵</returns>
        public Sprite LoadSprite(string fileName)
        {
            var image = LoadImage(fileName);
            if (!image)
            {
                return null;
            }
            // The rect covers the whole texture and the pivot is at the centre. The texture is not
            // registered for disposal.
            return Sprite.Create(image, new(0, 0, image.width, image.height), new(0.5f, 0.5f));
        }

        /// <summary>
        /// 读取精灵，如果不存在，则生成新的精灵，如果读取成功大小不一致，则对精灵进行缩放
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>精灵</returns>
        public Sprite LoadOrCreateSprite(string fileName, int width, int height)
        {
            // When the file is missing, LoadOrCreateImage gives a blank texture of the requested
            // size, so the sprite wraps that.
            var image = LoadOrCreateImage(fileName, width, height);
            if (!image)
            {
                return null;
            }
            return Sprite.Create(image, new(0, 0, image.width, image.height), new(0.5f, 0.5f));
        }
        /// <summary>
        /// 读取精灵，如果不存在，则返回默认值，如果读取成功大小不一致，则对精灵进行缩放
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="defaultSprite">默认值，文件不存在时返回</param>
        /// <returns>精灵</returns>
        public Sprite LoadFixedSizeSprite(string fileName, int width, int height, Sprite defaultSprite = null)
        {
            // No default texture is passed here, so a missing file gives null and defaultSprite is
            // returned instead.
            var image = LoadFixedSizeImage(fileName, width, height);
            if (!image)
            {
                return defaultSprite;
            }
            return Sprite.Create(image, new(0, 0, image.width, image.height), new(0.5f, 0.5f));
        }

        #endregion
    }

}
