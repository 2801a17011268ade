/*
 * A mod function that is added for any mod holding script assets. Its nested Factory is found by
 * ModFunctionFactory's assembly scan and adds one instance when the mod has an asset of
 * ScriptModAsset.TypeString. Init loads each script asset's functions and registers every one with
 * the context. Dispose does nothing.
 */
using System.Collections.Generic;
using ModFrameworkNs.Publish;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 脚本模组功能
    /// </summary>
    /// <remarks>
    /// 提供获取脚本模组资源包内的各种代码程序集并进行使用的功能
    /// </remarks>
    public sealed class ScriptModFunction : IModFunction
    {
        /// <summary>
        ///     Script
        /// </summary>
        public string GetDescription()
        {
            return "Script Mod Function";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="context">模组框架</param>
        public void Init(IModContext context)
        {
            var scriptModAssets = new List<ScriptModAsset>();
            // Collects every asset of the script type string into the list.
            context.Mod.AssetHolder.GetAllAssets(ScriptModAsset.TypeString, scriptModAssets);
            foreach (var scriptModAsset in scriptModAssets)
            {
                // Functions are loaded first, then each one in ModFunctions is passed to the
                // context.
                scriptModAsset.LoadFunctions();
                foreach (var modFunction in scriptModAsset.ModFunctions)
                    context.RegisterFunction(modFunction);
            }
        }

        public void Dispose()
        {
        }

        private class Factory : ModFunctionFactory
        {
            public override void CreateFunctions(IMod mod, ICollection<IModFunction> functions)
            {
                // Adds the function only when the mod holds at least one script asset.
                if (mod.AssetHolder.HasAsset(ScriptModAsset.TypeString))
                    functions.Add(new ScriptModFunction());
            }
        }
    }
}
