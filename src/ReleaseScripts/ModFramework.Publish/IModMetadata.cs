/*
 * Read-only metadata of a mod: numeric UID, website, author, version string, tags, builder
 * version, and a name and description looked up per language.
 */
namespace ModFrameworkNs.Publish
{
    public interface IModMetadata
    {
        ulong UID { get; }
        string Website { get; }
        string Author { get; }
        string Version { get; }
        string[] Tags { get; }
        string GetName(ModLanguageType steamLanguageType);
        string GetDescription(ModLanguageType steamLanguageType);
        int BuilderVersion { get; }
    }
}
