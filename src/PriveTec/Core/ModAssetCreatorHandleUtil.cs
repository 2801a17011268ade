/*
 * Helpers for asset creators. Three methods run the handle attributes found on an object's
 * properties. The others list files in a mod asset's folder, check paths, and copy outside files
 * into that folder. The copy methods differ in the name they give the copy (a caller-chosen name
 * or the source file name), in what they return (a file name or a full path), and in how they
 * detect a file already in place: comparing against the old value, asking the asset, or comparing
 * full paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    public static class ModAssetCreatorHandleUtil
    {
        /// <summary>
        /// Attributes run in the order produced by GetHandles. Reflection does not guarantee a
        /// particular property order.
        /// </summary>
        public static void Reset(ModAssetBase modAsset, object obj)
        {
            foreach (var (property, attribute) in GetHandles(obj))
                attribute.Reset(modAsset, property, obj);
        }

        public static void Save(ModAssetBase modAsset, object obj)
        {
            foreach (var (property, attribute) in GetHandles(obj))
                attribute.Save(modAsset, property, obj);
        }

        /// <summary>
        /// Stops at the first handle that reports invalid, so later handles are not checked. An
        /// object with no handled properties counts as valid.
        /// </summary>
        public static bool CheckConfigValid(ModAssetBase modAsset, object obj)
        {
            foreach (var (property, attribute) in GetHandles(obj))
                if (!attribute.CheckConfigValid(modAsset, property, obj))
                    return false;
            return true;
        }

        /// <summary>
        /// 公共实例属性上的每个处理特性
        /// </summary>
        private static IEnumerable<(PropertyInfo, ModAssetCreatorHandleAttribute)> GetHandles(object obj)
        {
            // Covers public instance properties only, including inherited public ones. Each handle
            // attribute on a property yields its own pair, so one property can be visited more
            // than once.
            foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                foreach (var attribute in property.GetCustomAttributes<ModAssetCreatorHandleAttribute>())
                    yield return (property, attribute);
        }

        public static void GetFileNames(ModAssetBase modAsset, string searchPattern,
            ICollection<string> fileNames)
        {
            // A null asset adds nothing. The collection is only appended to and never cleared.
            if (modAsset == null) return;
            // EnumerateFiles searches only the top folder, not subfolders, and only the bare file
            // name is added.
            foreach (var item in Directory.EnumerateFiles(modAsset.Folder, searchPattern))
                fileNames.Add(Path.GetFileName(item));
        }

        public static void GetFilePaths(ModAssetBase modAsset, string searchPattern, ICollection<string> fileNames)
        {
            if (modAsset == null) return;
            // Same search as GetFileNames, but adds each path as EnumerateFiles returns it, with
            // the folder included.
            foreach (var item in Directory.EnumerateFiles(modAsset.Folder, searchPattern))
                fileNames.Add(item);
        }

        ///<summary>
        /// 检查路径和扩展名是否有效
        ///</summary>
        public static bool IsValidPath(ModAssetBase modAsset, string path)
        {
            // A path passes if the asset reports having it or if it exists on disk. A relative
            // path given to File.Exists is resolved against the current working directory.
            if (string.IsNullOrEmpty(path))
                return false;
            if (modAsset != null && modAsset.HasFile(path))
                return true;
            if (File.Exists(path))
                return true;
            return false;
        }

        /// <summary>
        /// 检查路径和扩展名是否有效
        /// </summary>
        public static bool IsValidPath(ModAssetBase modAsset, string path, string extName)
        {
            if (string.IsNullOrEmpty(path)) return false;

            // The extension check is an exact, case-sensitive match that includes the dot. For
            // example, "a.PNG" fails with ".png", and "a.png" fails with "png". A null extName
            // skips the check.
            if (extName != null&& Path.GetExtension(path) != extName)
                return false;

            if (modAsset != null && modAsset.HasFile(path))
                return true;

            if (File.Exists(path))
                return true;

            return false;
        }

        /// <summary>
        /// 检查路径和扩展名是否有效
        /// </summary>
        public static bool IsValidPath(ModAssetBase modAsset, string path, FileExType fileExType)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            // Sprite falls through to Image, which checks only for the ".png" extension and not
            // whether the file exists, so "missing.png" returns true. File checks the asset first
            // and then the disk. Any other enum value returns false.
            switch (fileExType)
            {
                case FileExType.Sprite:
                    goto case FileExType.Image;

                case FileExType.Image:
                    if (Path.GetExtension(path) == ".png")
                        return true;
                    return false;

                case FileExType.File:
                    if (modAsset != null && modAsset.HasFile(path))
                        return true;
                    if (File.Exists(path))
                        return true;
                    return false;
            }

            return false;
        }

        /// <summary>
        /// 获取已经存在的自定义文件名或默认文件名
        /// </summary>
        /// <param name="modAsset"></param>
        /// <param name="existFileName"></param>
        /// <param name="defaultFileName"></param>
        /// <returns></returns>
        public static string GetExistFileNameOrDefault(ModAssetBase modAsset, string existFileName,
            string defaultFileName = null)
        {
            // Returns existFileName only when the asset reports having it. Otherwise it returns
            // defaultFileName, which is null unless one is passed.
            if (modAsset == null)
                return defaultFileName;
            if (!modAsset.HasFile(existFileName))
                return defaultFileName;

            return existFileName;
        }


        public static string GetExistFilePathOrEmpty(ModAssetBase modAsset, string existFileName)
        {
            if (modAsset == null)
                return default;
            if (!modAsset.HasFile(existFileName))
                return default;

            // Returns the asset's full path for the name. A null asset or a missing file gives
            // null.
            return modAsset.GetFilePath(existFileName);
        }

        /// <summary>
        /// 将外部文件复制到模组文件夹，使用自定义名称
        /// </summary>
        public static string CopyFileToLocal(ModAssetBase modAsset, string currentPath, string fileName)
        {
            // A current value equal to the target name means the file is already the local copy,
            // so nothing is copied.
            if (currentPath == fileName) //已经在模组文件夹内
                return currentPath;

            //开始复制文件
            if (string.IsNullOrEmpty(currentPath)) //取消设置自定义名称文件
                return null;

            if (!File.Exists(currentPath)) //还原成默认名称文件
                return null;

            // Overwrites any existing file of that name and returns the name, not the full path.
            File.Copy(currentPath, modAsset.GetFilePath(fileName) ?? "", true);
            return fileName;
        }

        /// <summary>
        /// 尝试将外部文件复制到模组文件夹，使用自定义名称
        /// </summary>
        public static string TryCopyFileToLocal(ModAssetBase modAsset, string currentPath, string fileName)
        {
            // Unlike CopyFileToLocal, an empty target name also returns null.
            if (string.IsNullOrEmpty(currentPath) || string.IsNullOrEmpty(fileName))
                return default;

            if (!File.Exists(currentPath))
                return default;

            // Both paths go through GetFullPath, so relative and absolute forms of the same file
            // compare equal and the file is not copied onto itself. The comparison is an ordinal
            // string match.
            var currentFullPath = Path.GetFullPath(currentPath);
            var modAssetFilePath = Path.GetFullPath(modAsset.GetFilePath(fileName));
            if (currentFullPath == modAssetFilePath)
                return currentPath;

            File.Copy(currentFullPath, modAssetFilePath, true);
            // Returns the full destination path. I/O exceptions are not caught here.
            return modAssetFilePath;
        }

        /// <summary>
        ///     将外部文件复制到模组文件夹，使用文件名
        /// </summary>
        public static string CopyFileToLocalByFileName(ModAssetBase modAsset, string currentPath, string oldPath)
        {
            // Compares against the value stored before (oldPath). When they match, the file is
            // taken as already copied.
            if (currentPath == oldPath) //已经在模组文件夹内
                return currentPath;

            //开始复制文件
            if (string.IsNullOrEmpty(currentPath)) //取消设置自定义名称文件
                return default;

            if (!File.Exists(currentPath)) //还原成默认名称文件
                return default;

            // The copy keeps the source's file name. For example, "/tmp/icon.png" is copied into
            // the asset folder as "icon.png", and "icon.png" is returned.
            var newPath = Path.GetFileName(currentPath);
            File.Copy(currentPath, modAsset.GetFilePath(newPath) ?? "", true);
            return newPath;
        }

        /// <summary>
        ///     将外部文件复制到模组文件夹，使用文件名
        /// </summary>
        public static string CopyFileToLocalByFileName(ModAssetBase modAsset, string currentPath)
        {
            // Any name the asset already reports having is returned unchanged, without checking
            // the disk.
            if (modAsset.HasFile(currentPath)) //已经在模组文件夹内
                return currentPath;

            //开始复制文件
            if (string.IsNullOrEmpty(currentPath)) //取消设置自定义名称文件
                return default;

            if (!File.Exists(currentPath)) //还原成默认名称文件
                return default;

            var newPath = Path.GetFileName(currentPath);
            File.Copy(currentPath, modAsset.GetFilePath(newPath) ?? "", true);
            return newPath;
        }

        /// <summary>
        ///     尝试将外部文件复制到模组文件夹，使用文件名
        /// </summary>
        public static string TryCopyFileToLocalByFileName(ModAssetBase modAsset, string currentPath, out string fileName)
        {
            // fileName is assigned before the try block so every exit sets it. If the copy fails
            // after fileName is set, it still holds the name even though null is returned.
            fileName = default;
            try
            {
                if (string.IsNullOrEmpty(currentPath))
                    return default;

                if (!File.Exists(currentPath))
                    return default;

                var currentFullPath = Path.GetFullPath(currentPath);
                fileName = Path.GetFileName(currentPath);
                var modAssetFilePath = Path.GetFullPath(modAsset.GetFilePath(fileName));
                if (currentFullPath == modAssetFilePath)
                    return currentPath;

                File.Copy(currentFullPath, modAssetFilePath, true);
                return modAssetFilePath;
            }
            catch (System.Exception e)
            {
                // Exceptions are logged rather than thrown, and the method returns null.
                Debug.LogException(e);
            }

            return null;
        }
    }
}
