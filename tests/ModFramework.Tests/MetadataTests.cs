/*
 * Round-trips ModBasicMetadata through Save and LoadData in a temp folder. Names and descriptions
 * per language, tags, version and UID come back, and a language never set reads as an empty
 * string. A zero UID is replaced by a new one with isNewUID set, and a missing file loads as null.
 */
using System.IO;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class MetadataTests
    {
        [Fact]
        public void SavedMetadataLoadsBack()
        {
            var folder = NewFolder();
            var metadata = new ModBasicMetadata { UID = 99, Tags = new[] { "A", "B" }, Version = "2.1" };
            metadata.Desc.SetName(ModLanguageType.english, "Name");
            metadata.Desc.SetName(ModLanguageType.schinese, "名字");
            metadata.Desc.SetDesc(ModLanguageType.english, "Text");
            metadata.Desc.SetDesc(ModLanguageType.schinese, "描述");
            metadata.Save(folder);

            IModMetadata loaded = ModBasicMetadata.LoadData<ModBasicMetadata>(Path.Combine(folder, ModConst.MetadataFileName), out var isNewUID);

            Assert.False(isNewUID);
            Assert.Equal(("Name", "名字"), (loaded.GetName(ModLanguageType.english), loaded.GetName(ModLanguageType.schinese)));
            Assert.Equal(("Text", "描述"), (loaded.GetDescription(ModLanguageType.english), loaded.GetDescription(ModLanguageType.schinese)));
            Assert.Equal("", loaded.GetName(ModLanguageType.french));
            Assert.Equal(new[] { "A", "B" }, loaded.Tags);
            // BuilderVersion is never set, yet it is expected to read 1.
            Assert.Equal(("2.1", 99UL, 1), (loaded.Version, loaded.UID, loaded.BuilderVersion));
        }

        [Fact]
        public void ZeroUIDGetsANewOneAndAMissingFileGivesNull()
        {
            var folder = NewFolder();
            // The default UID is zero, which LoadData treats as needing a new one.
            new ModBasicMetadata().Save(folder);

            var loaded = ModBasicMetadata.LoadData<ModBasicMetadata>(Path.Combine(folder, ModConst.MetadataFileName), out var isNewUID);
            Assert.True(isNewUID);
            Assert.NotEqual(0UL, loaded.UID);

            Assert.Null(ModBasicMetadata.LoadData<ModBasicMetadata>(Path.Combine(folder, "none.json"), out isNewUID));
            // isNewUID is false again after loading a missing file.
            Assert.False(isNewUID);
        }
    }
}
