/*
 * A sample mod function. OnInit registers a Sample settings block holding a toggle that starts on,
 * an int slider from 0 to 10 starting at 5, and an Easy or Hard selection. OnEnable keeps the
 * first context the runner offers. Its description names that context, giving "Sample function in
 * ModHost" under the example host, or null before it is enabled.
 */
using ModFrameworkNs.Publish;

[assembly: ModEntry]

namespace SampleMod
{
    /// <summary>
    /// 示例模组功能：初始化时注册设置，启用时取得游戏上下文
    /// </summary>
    public sealed class SampleFunction : BootableModFunctionBase
    {
        public IContext GameContext { get; private set; }

        protected override void OnInit()
        {
            var block = context.Settings.RegisterSettingBlock("Sample");
            block.RegisterToggle("Enabled", true);
            block.RegisterSliderInt("Level", 5, 0, 10);
            block.RegisterSelectionString("Mode", 0, new[] { "Easy", "Hard" });
        }

        protected override void OnEnable()
        {
            context.RunnerContext.TryGetContext(out IContext gameContext);
            GameContext = gameContext;
        }

        protected override string OnGetDescription() => GameContext == null ? null : "Sample function in " + GameContext;
    }
}
