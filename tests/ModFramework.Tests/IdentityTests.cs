/*
 * Checks the value rules of mod and asset identities: which ModLocation and ModAssetLocation
 * values are valid, how they compare with each other, and the string form of MUV and
 * ModUniqueString.
 */
using ModFrameworkNs.Publish;
using Xunit;

namespace ModFramework.Tests
{
    public class IdentityTests
    {
        private static readonly ModLocation remote = new ModLocation(2, 5);

        [Fact]
        public void ModAndAssetLocations()
        {
            Assert.True(ModLocation.LocalLocation.IsValid && ModLocation.LocalLocation.IsLocal);
            // A location is valid only when both of its parts are non-zero.
            Assert.False(new ModLocation(0, 5).IsValid || new ModLocation(2, 0).IsValid);
            Assert.False(remote.IsLocal);
            var created = ModLocation.Create();
            Assert.True(created.IsLocal && created.UID != 0);
            Assert.Equal(new ModLocation(2, 5), remote);
            Assert.True(remote != new ModLocation(2, 6));

            var assetLocation = new ModAssetLocation(remote, "guid");
            Assert.True(assetLocation.IsValid);
            // An asset location needs a valid mod location and a non-empty GUID.
            Assert.False(new ModAssetLocation(remote, "").IsValid || new ModAssetLocation(default, "guid").IsValid);
            // An asset location compares equal to its own mod location in either order.
            Assert.True(assetLocation == remote && remote == assetLocation && assetLocation != ModLocation.LocalLocation);
        }

        [Fact]
        public void UniqueValues()
        {
            var muv = remote.ToMUV("v");
            Assert.Equal(new MUV<string>(remote, "v"), muv);
            Assert.True(muv != new MUV<string>(remote, "w"));
            Assert.True(muv.IsValid);
            Assert.False(new MUV<string>(default, "v").IsValid);
            // The unique string joins the two location numbers and the value with underscores: 2,
            // 5 and v give 2_5_v.
            Assert.Equal("2_5_v", muv.ToUniqueString());
            // A plain string converts to an MUV at the local location.
            Assert.Equal(ModLocation.LocalLocation, ((MUV<string>)"v").Location);

            var unique = new ModUniqueString(remote, "v");
            Assert.True(unique == new ModUniqueString(remote, "v") && unique != new ModUniqueString(ModLocation.LocalLocation, "v"));
            Assert.Equal("2_5_v", unique.ToUniqueString());
        }
    }
}
