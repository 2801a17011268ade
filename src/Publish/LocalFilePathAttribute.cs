/*
 * Lets a string property on an asset creator name a file inside the asset's folder, through three
 * hooks. Reset writes the stored or default file name back into the property. Save copies the
 * chosen file into the asset and stores the returned name. CheckConfigValid checks the property's
 * path against FileExType. Each hook reads or writes the property by reflection on `target` and
 * passes the file work to ModAssetCreatorHandleUtil.
 */
using System.Reflection;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// Marker attribute with no members; AttributeTargets.All lets it be placed on any declaration.
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.All)]
    public class UsedByCreatorOnlyAttribute : System.Attribute
    {
    }

    /// <summary>
    /// 本地文件路径属性
    /// </summary>
    public class LocalFilePathAttribute : ModAssetCreatorHandleAttribute
    {
        /// <summary>
        /// File name passed to the utility by Reset as the fallback name and by Save as the local
        /// target name.
        /// </summary>
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Read only by CheckConfigValid to limit which file kinds count as valid.
        /// </summary>
        public FileExType FileExType { get; set; }

        public override void Reset(ModAssetBase modAsset, PropertyInfo propertyInfo, object target)
        {
            string old = propertyInfo.GetValue(target) as string;
            var path = ModAssetCreatorHandleUtil.GetExistFileNameOrDefault(modAsset, LocalFilePath);
            // Leaves the property alone when the value is already equal, so its setter only runs
            // on a real change.
            if (old == path)
            {
                return;
            }
            propertyInfo.SetValue(target, path);
        }

        public override void Save(ModAssetBase modAsset, PropertyInfo propertyInfo, object target)
        {
            var path = propertyInfo.GetValue(target) as string;
            var fileName = ModAssetCreatorHandleUtil.CopyFileToLocal(modAsset, path, LocalFilePath);
            propertyInfo.SetValue(target, fileName);
        }

        public override bool CheckConfigValid(ModAssetBase modAsset, PropertyInfo propertyInfo, object target)
        {
            var path = propertyInfo.GetValue(target) as string;
            return ModAssetCreatorHandleUtil.IsValidPath(modAsset, path, FileExType);
        }
    }
}
