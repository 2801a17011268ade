/*
 * Tests the two location-keyed asset collections. ModAssetDict registers and unregisters a mod's
 * assets as a group, by mod, by holder or by asset list, and raises OnAdded or OnRemoved once for
 * each asset. ModAssetMap links user keys to assets, reassigns those keys through SetNewMapping
 * and SetMapping, and writes them out as ModAssetLocationMapping values.
 */
using System.Collections.Generic;
using System.Linq;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class DictMapTests
    {
        [Fact]
        public void DictRegistersAndUnregistersByMod()
        {
            var first = ModWithScripts(2);
            var second = ModWithScripts(1);
            var dict = new ModAssetDict<ScriptModAsset>();
            var added = new List<ModAssetLocation>();
            var removed = new List<ModAssetLocation>();
            dict.OnAdded += (location, _) => added.Add(location);
            dict.OnRemoved += (location, _) => removed.Add(location);

            // The first mod has two script assets and the second has one, giving three adds in
            // total.
            Assert.True(dict.RegisterAllModAssets(first));
            Assert.True(dict.RegisterModAssets(second.AssetHolder));
            Assert.Equal(3, added.Count);
            Assert.True(dict.UnregisterAllModAssets(first.Location));
            Assert.Equal(2, removed.Count);
            Assert.Equal(second.Location, Assert.Single(dict).Location.ModLocation);
            // Unregistering a mod that is no longer present returns false.
            Assert.False(dict.UnregisterAllModAssets(first.Location));

            IModAssetDict untyped = dict;
            Assert.True(untyped.UnregisterModAssets(second.AssetHolder.GetAllAssets<ScriptModAsset>()));
            Assert.Empty(dict);
            // Registering the first mod's two assets again raises two more adds: 3 + 2 = 5.
            Assert.True(untyped.RegisterModAssets(first.AssetHolder.GetAllAssets<ScriptModAsset>()));
            Assert.Equal(2, dict.AssetDict.Count);
            Assert.Equal(5, added.Count);
        }

        [Fact]
        public void MapAddsMapsAndOutputs()
        {
            var assets = ModWithScripts(3).AssetHolder.GetAllAssets<ScriptModAsset>().ToList();
            var map = new ModAssetMap<int, ScriptModAsset>();
            var added = 0;
            map.OnAdded += _ => added++;

            map.Add(1, assets[0]);
            Assert.True(map.TryGetModAsset(1, out var found) && found == assets[0]);
            Assert.True(map.TryGetModAsset(assets[0].Location, out _));
            // Lookup also works by asset location, or by a mapping that holds only the location.
            Assert.True(map.TryGetModAsset(new ModAssetLocationMapping<int> { ModAssetLocation = assets[0].Location }, out _));
            Assert.False(map.TryGetModAsset(2, out _));

            map.AddRange(assets.Skip(1));
            Assert.Equal((3, 3), (map.Count, added));
            // Only assets without a key get a new one: assets[0] keeps 1, so 10 is never mapped,
            // while assets[1] and assets[2] get 11 and 12.
            map.SetNewMapping(asset => assets.IndexOf(asset) + 10);
            Assert.True(map.TryGetModAsset(12, out found) && found == assets[2]);
            Assert.False(map.TryGetModAsset(10, out _));
            // A mapping to a location that is not in the map is ignored, so 5 stays unmapped.
            map.SetMapping(new ModAssetLocationMapping<int> { Mapping = 5, ModAssetLocation = new ModAssetLocation(ModLocation.LocalLocation, "none") });
            Assert.False(map.TryGetModAsset(5, out _));
            // This adds a second key for assets[1] next to 11, as the output 1, 6, 11, 12 shows.
            map.SetMapping(new ModAssetLocationMapping<int> { Mapping = 6, ModAssetLocation = assets[1].Location });
            Assert.True(map.TryGetModAsset(6, out found) && found == assets[1]);

            var mappings = new List<ModAssetLocationMapping<int>>();
            map.OutputMapping(mappings);
            Assert.Equal(new[] { 1, 6, 11, 12 }, mappings.Select(mapping => mapping.Mapping).OrderBy(mapping => mapping));
            var visited = new List<ScriptModAsset>();
            map.ForEach(visited.Add);
            // Distinct is applied, so the count of 3 holds whether or not an asset with two keys
            // is visited twice.
            Assert.Equal(3, visited.Distinct().Count());
            map.Clear();
            Assert.Equal(0, map.Count);
            Assert.False(map.TryGetModAsset(1, out _));
        }
    }
}
