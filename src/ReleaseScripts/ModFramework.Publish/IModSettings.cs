/*
 * Creates a named settings block that individual settings are registered in.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModSettings
    {
        IModSettingBlock RegisterSettingBlock(string name);
    }
}
