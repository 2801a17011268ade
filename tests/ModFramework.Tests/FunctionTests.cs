/*
 * Tests how mod functions are created and run. ModFunctionFactory builds functions for each mod: a
 * script mod gets a ScriptModFunction, and a registered factory adds its own function by tag. The
 * bootable function steps through NotInitialized, NotEnabled and Enabled, filling the dictionary
 * registered in OnInit on Enable and emptying it on Disable and Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using ModFrameworkNs.Publish;
using Xunit;
using static ModFramework.Tests.TestMods;

namespace ModFramework.Tests
{
    public class FunctionTests
    {
        private sealed class DictFunction : BootableModFunctionBase
        {
            public readonly ModAssetDict<ScriptModAsset> Dict = new ModAssetDict<ScriptModAsset>();

            /// <summary>
            /// Registering the dictionary here is what lets Enable fill it with the mod's script
            /// assets and Disable clear it.
            /// </summary>
            protected override void OnInit() => ReigsterUsedModAssetDict(Dict);
        }

        private sealed class PlainFunction : ModFunctionBase
        {
            public int Inits;

            protected override void OnInit() => Inits++;
        }

        private sealed class TestFactory : ModFunctionFactory
        {
            public override void CreateFunctions(IMod mod, ICollection<IModFunction> functions)
            {
                // This factory adds a function only for mods tagged TestFactory.
                if (mod.Metadata.Tags.Contains("TestFactory"))
                    functions.Add(new PlainFunction());
            }
        }

        [Fact]
        public void FactoriesCreateFunctionsForTheirMods()
        {
            var functions = new List<IModFunction>();
            var plainMod = NewMod(NewFolder());
            ModFunctionFactory.TryCreateFunctions(plainMod, functions);
            Assert.Empty(functions);

            ModFunctionFactory.TryCreateFunctions(ModWithScripts(1), functions);
            Assert.IsType<ScriptModFunction>(Assert.Single(functions));

            // Registering the test assembly adds TestFactory to the static factory list, and it
            // stays there for later tests.
            ModFunctionFactory.RegisterAssembly(typeof(FunctionTests).Assembly);
            functions.Clear();
            ModFunctionFactory.TryCreateFunctions(NewMod(NewFolder(), "TestFactory"), functions);
            Assert.IsType<PlainFunction>(Assert.Single(functions));
        }

        [Fact]
        public void BootableFunctionMovesItsStateAndFillsItsDictionaries()
        {
            var mod = ModWithScripts(2);
            var context = new ModContext(mod, new ModRunnerContext(), null);
            var function = new DictFunction();
            Assert.Equal("DictFunction", function.GetDescription());

            // Enable before Init does nothing, so the state stays NotInitialized.
            function.Enable();
            Assert.Equal(BootableModFunctionState.NotInitialized, function.State);
            function.Init(context);
            Assert.Equal(BootableModFunctionState.NotEnabled, function.State);
            function.Enable();
            Assert.Equal(BootableModFunctionState.Enabled, function.State);
            Assert.Equal(2, function.Dict.Count());
            function.Disable();
            Assert.Equal(BootableModFunctionState.NotEnabled, function.State);
            Assert.Empty(function.Dict);
            function.Enable();
            // Dispose from Enabled goes straight back to NotInitialized and empties the
            // dictionary.
            function.Dispose();
            Assert.Equal(BootableModFunctionState.NotInitialized, function.State);
            Assert.Empty(function.Dict);

            var plain = new PlainFunction();
            plain.Init(context);
            // A second Init on the same function is ignored, so OnInit runs once.
            plain.Init(context);
            Assert.Equal(1, plain.Inits);
        }
    }
}
