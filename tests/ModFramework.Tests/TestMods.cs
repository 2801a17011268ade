/*
 * Shared helpers that build temp mod folders, PNG files and saved assets for the tests, plus small
 * asset types used by them. A mod is made by saving metadata.json with a fresh UID and then
 * loading the folder. Assets are saved through their creator's Reset and Save, after which the
 * creator's ModAsset is the saved asset. TextureAsset's creator carries one [LocalFilePath]
 * property, and DataAsset counts how often its serialized data is converted.
 */
using System;
using System.IO;
using ModFrameworkNs.Publish;
using UnityEngine;
using Xunit;

// 工厂的注册表是静态的，测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModFramework.Tests
{
    /// <summary>
    /// 测试用的模组文件夹、图片和资源
    /// </summary>
    internal static class TestMods
    {
        /// <summary>
        /// The sample mod assembly sits beside the test assembly and serves as a script entry.
        /// </summary>
        public static readonly string SampleModDll = Path.Combine(AppContext.BaseDirectory, "SampleMod.dll");

        public static string NewFolder()
        {
            // Each call gets a unique folder under the system temp path; nothing here deletes it
            // afterwards.
            var folder = Path.Combine(Path.GetTempPath(), "ModFramework.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string WritePng(string path, int width, int height)
        {
            // Returning the path lets calls be nested inside path arguments.
            File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
            return path;
        }

        /// <summary>
        /// 保存 metadata.json 并加载模组
        /// </summary>
        public static Mod NewMod(string folder, params string[] tags)
        {
            // The folder's own name becomes the English display name.
            var metadata = new ModBasicMetadata { UID = ModLocation.CreateUID(), Version = "1.0", Tags = tags };
            metadata.Desc.SetName(ModLanguageType.english, Path.GetFileName(folder));
            metadata.Save(folder);
            var mod = new Mod();
            mod.Load(folder);
            return mod;
        }

        /// <summary>
        /// 用 ScriptModAsset.Creator 保存一个脚本资源（不刷新资源持有者）
        /// </summary>
        public static ScriptModAsset AddScript(IMod mod, string name, string entryPath = null, string iconPath = null)
        {
            var creator = new ScriptModAsset.Creator();
            creator.Reset(mod, null);
            creator.AssetName = name;
            creator.EntryPath = entryPath;
            creator.IconPath = iconPath;
            // Save creates a folder under the mod, but the mod's holder sees it only after
            // Refresh.
            creator.Save();
            return (ScriptModAsset)((IModAssetCreator)creator).ModAsset;
        }

        public static Mod ModWithScripts(int count)
        {
            var mod = NewMod(NewFolder());
            for (var i = 0; i < count; i++)
                AddScript(mod, "Script" + i);
            // Refresh is needed because AddScript leaves the holder as it was when the mod was
            // loaded.
            mod.AssetHolder.Refresh();
            return mod;
        }

        /// <summary>
        /// 用创造器保存一个新资源
        /// </summary>
        public static TAsset SaveNew<TAsset>(ModAssetCreator<TAsset> creator, IMod mod) where TAsset : ModAssetBase
        {
            // A null asset makes Reset start a new asset, so each call saves a separate one.
            creator.Reset(mod, null);
            creator.Save();
            return (TAsset)((IModAssetCreator)creator).ModAsset;
        }
    }

    /// <summary>
    /// 带 [LocalFilePath] 属性的测试资源
    /// </summary>
    public sealed class TextureAsset : ModAssetBase<ModAssetBasicMetadata>
    {
        public sealed class Creator : ModAssetCreatorTM<TextureAsset>
        {
            public override string AssetType => "TestTexture";

            /// <summary>
            /// On save, an outside file is copied into the asset folder as Texture.png and the
            /// property becomes that name; only image extensions are valid.
            /// </summary>
            [LocalFilePath(LocalFilePath = "Texture.png", FileExType = FileExType.Image)]
            public string TexturePath { get; set; }

            protected override void OnReset()
            {
            }

            protected override void OnSave()
            {
            }

            protected override void OnClone()
            {
            }
        }
    }

    [Serializable]
    public sealed class Numbers
    {
        public int[] Values;
    }

    /// <summary>
    /// 带数据文件的测试资源
    /// </summary>
    public sealed class DataAsset : ModAssetBase<int[], Numbers, ModAssetBasicMetadata>
    {
        /// <summary>
        /// Counts conversions so tests can check that Data is cached.
        /// </summary>
        public int Reads;

        public override string DataPath => "data.json";

        /// <summary>
        /// The tests expect this to run once when Data is first read and again after ResetData.
        /// </summary>
        protected override int[] ReadFromSerializeData(Numbers serializeData)
        {
            Reads++;
            return serializeData.Values;
        }

        public sealed class Creator : ModAssetCreatorTSM<DataAsset>
        {
            public override string AssetType => "TestData";

            protected override void OnClone()
            {
            }
        }
    }
}
