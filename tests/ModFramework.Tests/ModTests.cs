/*
 * Tests loading a mod from its folder and working with its asset holder. Mod.Load reads the
 * metadata, builds the location from the local channel and the UID, merges metadata tags with
 * asset types, and takes the icon from the mod folder or else from the first asset. The holder
 * tests cover lookup by type, removal that deletes the asset folder, and Refresh picking up assets
 * saved after the mod was loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class ModTests
    {
        [Fact]
        public void ModLoadsMetadataTagsAndIcon()
        {
            var folder = NewFolder();
            var mod = NewMod(folder, "Demo");
            var assetIcon = WritePng(Path.Combine(NewFolder(), "icon.png"), 16, 16);
            AddScript(mod, "First", iconPath: assetIcon);
            AddScript(mod, "Second", iconPath: assetIcon);
            // A subfolder without asset metadata must not count as an asset.
            Directory.CreateDirectory(Path.Combine(folder, "NoAsset"));
            var modIcon = WritePng(Path.Combine(folder, ModConst.IconFileName), 8, 4);

            // A new Mod is loaded so that it sees the assets saved by AddScript, which does not
            // refresh the holder.
            mod = new Mod();
            mod.Load(folder);
            Assert.Equal("1.0", mod.Metadata.Version);
            Assert.Equal(new ModLocation(ModConst.LocalChannelId, mod.Metadata.UID), mod.Location);
            var tags = new List<string>();
            mod.GetTags(tags);
            // The metadata tag comes first, then the asset type, and Script appears once for two
            // script assets.
            Assert.Equal(new[] { "Demo", "Script" }, tags);
            Assert.Equal((8, modIcon), (mod.Icon.texture.width, mod.IconPath));

            File.Delete(modIcon);
            mod = new Mod();
            mod.Load(folder);
            // Without the mod's own icon, the first asset's icon is used, loaded at a width of 64.
            Assert.Equal(64, mod.Icon.texture.width);
            Assert.Equal(Path.Combine(mod.AssetHolder.GetFirstModAssetInfo().Folder, ModConst.IconFileName), mod.IconPath);
        }

        [Fact]
        public void HolderLoadsRemovesAndRefreshesAssets()
        {
            var mod = ModWithScripts(2);
            var holder = mod.AssetHolder;
            var infos = new List<ModAssetInfo>();
            holder.GetAllAssetInfo(infos);
            Assert.Equal(2, infos.Count);

            var assets = holder.GetAllAssets<ScriptModAsset>().ToList();
            Assert.Equal(2, assets.Count);
            Assert.All(assets, asset => Assert.Equal(new ModAssetLocation(mod.Location, asset.AssetGuid), asset.Location));
            Assert.Same(assets[0], holder.GetAsset(infos[0]));
            // HasAssets is true when any of the listed types is present.
            Assert.True(holder.HasAsset("Script") && holder.HasAsset<ScriptModAsset>() && holder.HasAssets("Other", "Script"));
            Assert.False(holder.HasAsset("Other") || holder.HasAssets("Other"));

            Assert.True(holder.RemoveAsset(assets[0]));
            // RemoveAsset deletes the asset's folder from disk, and removing the same asset again
            // returns false.
            Assert.False(Directory.Exists(assets[0].Folder));
            Assert.False(holder.RemoveAsset(assets[0]));
            Assert.Single(holder.GetAllAssetInfos());

            AddScript(mod, "Outside");
            // AddScript does not refresh the holder, so the new asset appears only after Refresh.
            Assert.Single(holder.GetAllAssetInfos());
            holder.Refresh();
            Assert.Equal(2, holder.GetAllAssetInfos().Count());
        }

        [Fact]
        public void FolderWithInvalidAssetMetadataIsNoAsset()
        {
            var folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Bad"));
            // This metadata has no GUID, so the folder is skipped.
            File.WriteAllText(Path.Combine(folder, "Bad", ModConst.AssetMetadataFileName), "{\"Description\":{\"Name\":\"Bad\",\"Type\":\"Script\"}}");

            var holder = NewMod(folder).AssetHolder;

            Assert.Null(holder.GetFirstModAssetInfo());
            Assert.False(holder.HasAsset("Script"));
        }
    }
}
