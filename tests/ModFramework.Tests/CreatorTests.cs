/*
 * Exercises asset creators through their whole cycle: Reset on a new or an existing asset, Save
 * into a folder under the mod, loading back from that folder, and editing. The first test follows
 * a [LocalFilePath] property: an outside file is copied in under the attribute's fixed name, the
 * property is rewritten to that local name, and a later Reset reads it back. The other tests cover
 * the factory lookups for the Script type, the script creator's folder naming and metadata,
 * refusal of folders without valid metadata, and data assets whose serialized data is read once
 * and then cached.
 */
using System.IO;
using ModFrameworkNs.Publish;
using UnityEngine;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class CreatorTests
    {
        [Fact]
        public void LocalFilePathPropertyIsCopiedOnSaveAndReadOnReset()
        {
            // The factory registry is static, so registering the test assembly also makes the
            // TestTexture creator visible to lookups in later tests.
            ModAssetCreatorFactory.RegisterAssembly(typeof(TextureAsset).Assembly);
            Assert.True(ModAssetCreatorFactory.TryGetModAssetCreator<TextureAsset.Creator>(out _));
            var mod = NewMod(NewFolder());
            var creator = new TextureAsset.Creator();

            // Reset with a null asset starts a new asset with a default name taken from the asset
            // class, a fresh GUID and an empty path, and CheckConfigValid refuses that state.
            creator.Reset(mod, null);
            Assert.Equal("New TextureAsset", creator.AssetName);
            Assert.NotEmpty(creator.AssetGuid);
            Assert.Null(creator.TexturePath);
            Assert.False(ModAssetCreatorHandleUtil.CheckConfigValid(null, creator));

            // The source lies outside the mod, so Save must copy it to Texture.png in the asset
            // folder and replace the property with that name.
            creator.TexturePath = WritePng(Path.Combine(NewFolder(), "outside.png"), 4, 4);
            creator.Save();
            var asset = (TextureAsset)((IModAssetCreator)creator).ModAsset;
            Assert.True(File.Exists(Path.Combine(asset.Folder, ModConst.AssetMetadataFileName)));
            Assert.True(File.Exists(Path.Combine(asset.Folder, "Texture.png")));
            Assert.Equal("Texture.png", creator.TexturePath);
            Assert.True(ModAssetCreatorHandleUtil.CheckConfigValid(asset, creator));
            // A second save with another outside path overwrites Texture.png, which is why the
            // loaded width changes from 4 to 2.
            creator.TexturePath = WritePng(Path.Combine(NewFolder(), "other.png"), 2, 2);
            creator.Save();
            Assert.Equal(2, asset.LoadImage("Texture.png").width);

            IModAssetBasicEditor editor = new TextureAsset.Creator();
            ((IModAssetCreator)editor).Reset(mod, asset);
            Assert.Equal(creator.AssetGuid, editor.AssetGuid);
            Assert.Equal("Texture.png", ((TextureAsset.Creator)editor).TexturePath);
        }

        [Fact]
        public void FactoryFindsTheScriptCreator()
        {
            Assert.True(ModAssetCreatorFactory.TryGetModAssetCreator("Script", out var creator));
            Assert.True(ModAssetCreatorFactory.TryGetModAssetCreator<ScriptModAsset>("Script", out var byTypedAsset));
            Assert.True(ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<ScriptModAsset>(out var byAsset));
            Assert.True(ModAssetCreatorFactory.TryGetModAssetCreator<ScriptModAsset.Creator>(out var byCreator));
            // All four lookups are expected to return the same creator instance.
            Assert.True(creator == byTypedAsset && creator == byAsset && creator == byCreator);
            Assert.Contains("Script", ModAssetCreatorFactory.GetAssetTypes());
            Assert.False(ModAssetCreatorFactory.TryGetModAssetCreator("Unknown", out _));
            // The type name exists but belongs to another asset class, so the typed lookup fails.
            Assert.False(ModAssetCreatorFactory.TryGetModAssetCreator<TextureAsset>("Script", out _));
        }

        [Fact]
        public void ScriptCreatorSavesLoadsAndEditsAnAsset()
        {
            var mod = NewMod(NewFolder());
            var outside = NewFolder();
            var dll = Path.Combine(outside, "Tool.dll");
            File.WriteAllText(dll, "dll");
            var creator = new ScriptModAsset.Creator();
            creator.Reset(mod, null);
            creator.AssetName = "Tool";
            creator.IconPath = WritePng(Path.Combine(outside, "icon.png"), 4, 4);
            creator.EntryPath = dll;

            creator.Save();

            // The asset folder's name is the asset name followed directly by the GUID.
            var folder = Path.Combine(mod.Folder, "Tool" + creator.AssetGuid);
            var metadata = JsonUtility.FromJson<ScriptModAssetMetadata>(File.ReadAllText(Path.Combine(folder, ModConst.AssetMetadataFileName)));
            var description = metadata.Description;
            // The metadata stores the entry as a bare file name, and the icon is stored under
            // ModConst.IconFileName whatever its source was called.
            Assert.Equal(("Tool", creator.AssetGuid, "Script", "Tool.dll"), (description.Name, description.Guid, description.Type, metadata.Entry));
            Assert.True(File.Exists(Path.Combine(folder, ModConst.IconFileName)) && File.Exists(Path.Combine(folder, "Tool.dll")));

            // TryLoadFromFolder returns an asset that still needs Init with the creator, mod and
            // folder before a Reset can read it.
            Assert.True(((IModAssetCreator)creator).TryLoadFromFolder(mod, folder, out var asset));
            asset.Init(creator, mod, folder);
            var editor = new ScriptModAsset.Creator();
            editor.Reset(mod, asset);
            Assert.Equal(("Tool", creator.AssetGuid), (editor.AssetName, editor.AssetGuid));
            // After loading, the editor's paths are absolute paths inside the asset folder, not
            // the stored names.
            Assert.Equal((Path.Combine(folder, ModConst.IconFileName), Path.Combine(folder, "Tool.dll")), (editor.IconPath, editor.EntryPath));

            // A new GUID makes Save write a second folder instead of overwriting the first, so the
            // mod ends up with two subfolders.
            editor.NewAssetGuid();
            editor.Save();
            Assert.Equal(2, Directory.GetDirectories(mod.Folder).Length);
        }

        [Fact]
        public void FolderWithoutValidAssetMetadataLoadsNothing()
        {
            var mod = NewMod(NewFolder());
            var folder = Path.Combine(mod.Folder, "Empty");
            Directory.CreateDirectory(folder);
            IModAssetCreator creator = new ScriptModAsset.Creator();

            Assert.False(creator.TryLoadFromFolder(mod, folder, out _));
            // Metadata with a name and a GUID but no Type is still refused, and the out asset is
            // null.
            File.WriteAllText(Path.Combine(folder, ModConst.AssetMetadataFileName), "{\"Description\":{\"Name\":\"X\",\"Guid\":\"g\"}}");
            Assert.False(creator.TryLoadFromFolder(mod, folder, out var asset));
            Assert.Null(asset);
        }

        [Fact]
        public void SerializeDataIsSavedAndDataReadOnce()
        {
            var mod = NewMod(NewFolder());
            var creator = new DataAsset.Creator();
            creator.Reset(mod, null);
            creator.SerializeData = new Numbers { Values = new[] { 1, 2 } };
            // Save writes SerializeData to the file named by the asset's DataPath.
            creator.Save();
            var saved = (DataAsset)((IModAssetCreator)creator).ModAsset;
            Assert.True(File.Exists(saved.GetFilePath(saved.DataPath)));

            Assert.True(((IModAssetCreator)creator).TryLoadFromFolder(mod, saved.Folder, out var loaded));
            loaded.Init(creator, mod, saved.Folder);
            var asset = (DataAsset)loaded;
            Assert.Equal(new[] { 1, 2 }, asset.Data);
            // Data is read once and cached: the same array instance comes back, and Reads stays 1
            // until ResetData forces a second read.
            Assert.Same(asset.Data, asset.Data);
            Assert.Equal(1, asset.Reads);
            asset.ResetData();
            Assert.Equal(new[] { 1, 2 }, asset.Data);
            Assert.Equal(2, asset.Reads);

            var editor = new DataAsset.Creator();
            editor.Reset(mod, asset);
            // Reset on an existing data asset loads SerializeData back from the file.
            Assert.Equal(new[] { 1, 2 }, editor.SerializeData.Values);
        }
    }
}
