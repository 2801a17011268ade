/*
 * Adds the entry reference that ScriptModAsset resolves to its DLL path.
 */
using System;

namespace ModFrameworkNs.Publish
{
    [Serializable]
    public sealed class ScriptModAssetMetadata : ModAssetBasicMetadata
    {
        public string Entry;
    }
}
