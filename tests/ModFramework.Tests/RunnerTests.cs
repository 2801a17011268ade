/*
 * Runs ModRunnerContext.LoadMods over a folder of mod folders and checks the contexts and
 * functions it builds. A mod with a script asset whose entry is the sample mod assembly gets a
 * ScriptModFunction followed by a bootable function that is already Enabled and holds the game
 * context. Disposing the runner returns that function to NotInitialized.
 */
using System;
using System.IO;
using System.Linq;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class RunnerTests
    {
        private sealed class Game : IContext
        {
        }

        [Fact]
        public void LoadModsStartsTheScriptModsFunctions()
        {
            var modsFolder = NewFolder();
            var scriptMod = NewMod(Path.Combine(modsFolder, "Script"));
            AddScript(scriptMod, "Entry", SampleModDll);
            var plainMod = NewMod(Path.Combine(modsFolder, "Plain"));
            // A folder without mod metadata gives no context, so two contexts are expected.
            Directory.CreateDirectory(Path.Combine(modsFolder, "NoMod"));
            var game = new Game();
            var runner = new ModRunnerContext(game);

            runner.LoadMods(modsFolder);

            Assert.Equal(2, runner.ModContexts.Count);
            Assert.True(runner.TryGetMod(plainMod.Location, out _));
            Assert.True(runner.TryGetMod(scriptMod.Location, out var mod));
            var context = runner.ModContexts.Single(item => item.Mod == mod);
            Assert.IsType<ScriptModFunction>(context.Functions[0]);
            var function = Assert.IsAssignableFrom<IBootableModFunction>(context.Functions[1]);
            Assert.Equal(BootableModFunctionState.Enabled, function.State);
            // GameContext is read by reflection because the function's type comes from the sample
            // assembly.
            Assert.Same(game, function.GetType().GetProperty("GameContext").GetValue(function));
            Assert.True(context.TryGetModFunction<ScriptModFunction>(out _));
            // Registering a function that is already registered returns false.
            Assert.False(context.RegisterFunction(function));

            runner.Dispose();
            Assert.Equal(BootableModFunctionState.NotInitialized, function.State);
        }

        [Fact]
        public void ScriptAssetWithoutModEntryGivesNoFunctions()
        {
            var modsFolder = NewFolder();
            // The entry points at an assembly with no mod entry, so only the ScriptModFunction is
            // created.
            AddScript(NewMod(Path.Combine(modsFolder, "NoEntry")), "Engine", Path.Combine(AppContext.BaseDirectory, "UnityEngine.dll"));
            var runner = new ModRunnerContext();

            runner.LoadMods(modsFolder);

            Assert.IsType<ScriptModFunction>(Assert.Single(runner.ModContexts[0].Functions));
        }
    }
}
