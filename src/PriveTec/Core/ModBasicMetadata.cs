/*
 * Mod metadata stored as a JSON file through Unity's JsonUtility, which serializes the public
 * fields, including Desc. IModMetadata is implemented explicitly over these fields, and names and
 * descriptions come from Desc for each language.
 */
using System;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组基础信息
    /// </summary>
    [Serializable]
    public class ModBasicMetadata : IModMetadata
    {
        /// <summary>
        /// 名称和描述
        /// </summary>
        public ModDescData Desc = new ModDescData();

        /// <summary>
        /// UID
        /// </summary>
        public ulong UID;

        /// <summary>
        /// 作者
        /// </summary>
        public string Author;

        /// <summary>
        /// 模组网站
        /// </summary>
        public string Website;

        /// <summary>
        /// 标签
        /// </summary>
        public string[] Tags;

        /// <summary>
        /// 版本
        /// </summary>
        public string Version;

        /// <summary>
        /// 模组构建器版本，保存时会重设
        /// </summary>
        public int BuilderVersion;

        /// <summary>
        /// 保存模组数据
        /// </summary>
        /// <param name="folder"></param>
        public void Save(string folder)
        {
            // Every save stamps BuilderVersion as 1, whatever value was loaded.
            BuilderVersion = 1;
            var json = JsonUtility.ToJson(this);
            // Creates the folder if needed and overwrites any existing metadata file.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, ModConst.MetadataFileName), json);
        }

        /// <summary>
        /// 从文件加载数据
        /// </summary>
        public static TData LoadData<TData>(string metadataFileName, out bool isNewUID)
            where TData : ModBasicMetadata
        {
            isNewUID = false;
            // A missing file gives null with isNewUID false.
            if (!File.Exists(metadataFileName))
                return null;

            // JsonUtility builds a new TData and fills the fields present in the JSON. Fields
            // missing from the file keep the values TData's initializers give them.
            var data = JsonUtility.FromJson<TData>(File.ReadAllText(metadataFileName));
            // A UID of 0 counts as unset and is replaced. The new UID is not written back here,
            // and isNewUID tells the caller that the data differs from the file.
            if (data.UID == 0)
            {
                data.UID = ModLocation.CreateUID();
                isNewUID = true;
            }

            return data;
        }

        ulong IModMetadata.UID => UID;

        string IModMetadata.Website => Website;

        string IModMetadata.Author => Author;

        string IModMetadata.Version => Version;

        string[] IModMetadata.Tags => Tags;

        int IModMetadata.BuilderVersion => BuilderVersion;


        string IModMetadata.GetName(ModLanguageType steamLanguageType)
        {
            return Desc.GetName(steamLanguageType);
        }

        string IModMetadata.GetDescription(ModLanguageType steamLanguageType)
        {
            return Desc.GetDesc(steamLanguageType);
        }
    }
}
