/*
 * Serializable metadata that JsonUtility reads from and writes to an asset's metadata file. The
 * description keeps public fields for serialization and exposes them through a read-only and an
 * editable interface.
 */
using System;
using System.Collections.Generic;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源元数据基类
    /// </summary>
    [Serializable]
    public class ModAssetBasicMetadata : IModAssetMetadata
    {
        public ModAssetDescription Description;

        IModAssetDescription IModAssetMetadata.Description => Description;

        /// <summary>
        /// Only Type and Guid are required. For example, a description with a Guid and Type
        /// "Weapon" but no Name is valid, while a missing Type fails.
        /// </summary>
        public bool IsValid
        {
            get
            {
                var description = Description;
                return description != null && !string.IsNullOrEmpty(description.Type) && !string.IsNullOrEmpty(description.Guid);
            }
        }
    }

    [Serializable]
    public sealed class ModAssetDescription : IModAssetDescription, IEditableModAssetDescription
    {
        public ModAssetDescription() { }
        public ModAssetDescription(string name, string type)
        {
            Name = name;
            Guid = NewGuid();
            Type = type;
        }

        public static string NewGuid()
        {
            // The "D" format gives 32 hex digits in hyphenated groups, 36 characters in all.
            return System.Guid.NewGuid().ToString("D");
        }

        public string Name;
        public string Guid;
        public string Type;
        public string IconName;

        /// <summary>
        /// Starts empty with room for one entry.
        /// </summary>
        public List<ModLocation> Dependency = new(1);

        #region Interface impl

        string IModAssetDescription.Name => Name;

        string IModAssetDescription.Guid => Guid;

        string IModAssetDescription.Type => Type;

        string IModAssetDescription.IconName => IconName;

        IReadOnlyList<ModLocation> IModAssetDescription.Dependency => Dependency;

        string IEditableModAssetDescription.Guid { get => Guid; set => Guid = value; }
        string IEditableModAssetDescription.Type { get => Type; set => Type = value; }
        string IEditableModAssetDescription.Name { get => Name; set => Name = value; }
        string IEditableModAssetDescription.IconName { get => IconName; set => IconName = value; }
        /// <summary>
        /// The editable setter replaces the whole list instead of copying into it.
        /// </summary>
        List<ModLocation> IEditableModAssetDescription.Dependency { get => Dependency; set => Dependency = value; }
        #endregion
    }
}
