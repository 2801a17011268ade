namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 游戏上下文，由游戏实现，模组通过 IModRunnerContext.TryGetContext 获取
    /// </summary>
    public interface IContext
    {
    }
}
