using System;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    ///     mod 入口
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ModEntryAttribute : Attribute
    {
    }
}
