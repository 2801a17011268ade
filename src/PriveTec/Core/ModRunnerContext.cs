/*
 * Owns the loaded mods and the contexts the game supplies. LoadMods turns each subfolder that has
 * a mod metadata file into a Mod, a ModSettings and a ModContext. It then registers the functions
 * the factory creates for that mod and enables the bootable ones. Dispose unregisters every
 * function and releases the loaded assets mod by mod. Mods are found by location and game contexts
 * by type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组运行器：游戏调用它加载模组文件夹，并启动模组功能
    /// </summary>
    public sealed class ModRunnerContext : IModRunnerContext, IDisposable
    {
        private readonly IContext[] contexts;
        private readonly List<ModContext> modContexts = new List<ModContext>();

        public ModRunnerContext(params IContext[] contexts)
        {
            this.contexts = contexts;
        }

        /// <summary>
        /// 已加载模组的上下文
        /// </summary>
        public IReadOnlyList<ModContext> ModContexts => modContexts;

        /// <summary>
        /// Returns the first supplied context assignable to TContext, in constructor order; for
        /// example, with one GameContext, asking for IContext yields it.
        /// </summary>
        public bool TryGetContext<TContext>(out TContext context) where TContext : IContext
        {
            foreach (var item in contexts)
            {
                if (item is TContext found)
                {
                    context = found;
                    return true;
                }
            }
            context = default;
            return false;
        }

        /// <summary>
        /// 加载文件夹内每个带 metadata.json 的模组，创建、注册并启用其功能
        /// </summary>
        public void LoadMods(string modsFolder)
        {
            foreach (var folder in Directory.GetDirectories(Path.GetFullPath(modsFolder)))
            {
                // Only the file's presence is checked here before the folder is handed to
                // Mod.Load.
                if (!File.Exists(Path.Combine(folder, ModConst.MetadataFileName)))
                    continue;

                var mod = new Mod();
                mod.Load(folder);
                var modContext = new ModContext(mod, this, new ModSettings(folder));
                // The context is listed before its functions are created, so it stays listed even
                // if creating or registering them throws partway.
                modContexts.Add(modContext);

                var functions = new List<IModFunction>();
                ModFunctionFactory.TryCreateFunctions(mod, functions);
                foreach (var function in functions)
                    modContext.RegisterFunction(function);
                // Enabling waits until all of this mod's functions are registered and initialised,
                // so an enabling function can already find its siblings through TryGetModFunction.
                foreach (var function in modContext.Functions)
                    if (function is IBootableModFunction bootableModFunction)
                        bootableModFunction.Enable();
            }
        }

        public bool TryGetMod(ModLocation modLocation, out IMod mod)
        {
            mod = FindModContext(modLocation)?.Mod;
            return mod != null;
        }

        public IModSettings GetModSettings(ModLocation modLocation) => FindModContext(modLocation)?.Settings;

        /// <summary>
        /// Locations are compared with ==, and the first match wins, so a later mod with the same
        /// location cannot be reached.
        /// </summary>
        private ModContext FindModContext(ModLocation modLocation) => modContexts.Find(modContext => modContext.Mod.Location == modLocation);

        /// <summary>
        /// 注销每个模组功能，释放模组资源
        /// </summary>
        public void Dispose()
        {
            foreach (var modContext in modContexts)
            {
                // ToArray copies the list because UnregisterFunction removes from it during the
                // loop.
                foreach (var function in modContext.Functions.ToArray())
                    modContext.UnregisterFunction(function);
                // Only loaded assets are released; settings are not saved and no files are touched
                // here.
                modContext.Mod.AssetHolder.Dispose();
            }
            modContexts.Clear();
        }
    }
}
