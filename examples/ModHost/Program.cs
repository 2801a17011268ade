/*
 * Loads every mod found under the folder given as the first argument, using a runner that carries
 * a GameContext. For each mod it prints the name, version and tags, then its assets, its functions
 * with their boot state, and each setting's saved or default value. It then disposes the runner,
 * which disables and disposes every function. It exits with 1 when no folder is given.
 */
using System;
using System.Collections.Generic;
using ModFrameworkNs.Publish;

// 游戏的一方：加载模组文件夹，显示每个模组的信息、资源、功能和设置，然后关闭
if (args.Length < 1)
{
    Console.WriteLine("usage: dotnet run --project examples/ModHost -- <mods folder>");
    return 1;
}

var runner = new ModRunnerContext(new GameContext());
runner.LoadMods(args[0]);
foreach (var modContext in runner.ModContexts)
{
    var mod = modContext.Mod;
    var tags = new List<string>();
    mod.GetTags(tags);
    Console.WriteLine($"{mod.Metadata.GetName(ModLanguageType.english)} {mod.Metadata.Version} [{string.Join(", ", tags)}]");
    foreach (var assetInfo in mod.AssetHolder.GetAllAssetInfos())
        Console.WriteLine($"  asset {assetInfo.AssetType}: {assetInfo.AssetName}");
    foreach (var function in modContext.Functions)
        Console.WriteLine($"  function {function.GetDescription()}{(function is IBootableModFunction bootable ? $" ({bootable.State})" : "")}");
    // The cast relies on LoadMods creating ModSettings for every context, and Blocks holds only
    // the blocks that functions registered while being initialised.
    foreach (var block in ((ModSettings)modContext.Settings).Blocks)
        foreach (var property in block.Properties)
            Console.WriteLine($"  setting {block.Name}.{property.Key} = {property.ValueText}");
}
runner.Dispose();
return 0;

/// <summary>
/// 游戏自己的上下文，模组通过 TryGetContext 取得
/// </summary>
internal sealed class GameContext : IContext
{
    public override string ToString() => "ModHost";
}
