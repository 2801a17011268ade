/*
 * Tests mod settings through the runner. The sample mod registers one block holding a toggle, an
 * int slider and a selection; Save writes the changed values, and a fresh runner loading the same
 * folder reads them back. The second test checks that OnValueChanged fires only when the value set
 * differs from the current one.
 */
using System.IO;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsComeBackOnTheNextLoad()
        {
            var modsFolder = NewFolder();
            var mod = NewMod(Path.Combine(modsFolder, "Settings"));
            AddScript(mod, "Entry", SampleModDll);
            var runner = new ModRunnerContext();
            runner.LoadMods(modsFolder);
            var settings = (ModSettings)runner.GetModSettings(mod.Location);
            var block = Assert.Single(settings.Blocks);
            // Registering a block name that already exists returns the existing block.
            Assert.Same(block, settings.RegisterSettingBlock("Sample"));
            var toggle = (ISettingProperty<bool>)block.Properties[0];
            var level = (ISettingPropertySlider<int>)block.Properties[1];
            var mode = (ISettingPropertySelection<string>)block.Properties[2];
            // The selection's Value is an index and CurrentSelect is its text, as the cast to
            // SettingProperty<int> below shows.
            Assert.Equal((true, 5, 10, "Easy"), (toggle.Value, level.Value, level.MaxValue, mode.CurrentSelect));

            ((SettingProperty<bool>)toggle).Value = false;
            ((SettingProperty<int>)mode).Value = 1;
            settings.Save();
            runner.Dispose();
            runner = new ModRunnerContext();
            runner.LoadMods(modsFolder);

            block = ((ModSettings)runner.GetModSettings(mod.Location)).Blocks[0];
            toggle = (ISettingProperty<bool>)block.Properties[0];
            level = (ISettingPropertySlider<int>)block.Properties[1];
            mode = (ISettingPropertySelection<string>)block.Properties[2];
            // The changed toggle and selection index come back, index 1 naming Hard, and the
            // untouched slider keeps 5.
            Assert.Equal((false, 5, 1, "Hard"), (toggle.Value, level.Value, mode.Value, mode.CurrentSelect));
        }

        [Fact]
        public void OnValueChangedOnlyWhenTheValueChanges()
        {
            var property = (SettingProperty<float>)new ModSettings(NewFolder()).RegisterSettingBlock("Block").RegisterNumberFloat("Speed", 1.5f);
            var changes = 0;
            property.OnValueChanged += () => changes++;

            // Setting the value it already has raises nothing.
            property.Value = 1.5f;
            Assert.Equal(0, changes);
            property.Value = 2.5f;
            Assert.Equal(1, changes);
        }
    }
}
