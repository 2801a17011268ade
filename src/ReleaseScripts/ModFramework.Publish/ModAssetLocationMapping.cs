/*
 * Serializable pair tying a mapped value of any type to an asset location.
 */
using System;

namespace ModFrameworkNs.Publish
{
    [Serializable]
    public struct ModAssetLocationMapping<TMapping>
    {
        public TMapping Mapping;
        public ModAssetLocation ModAssetLocation;
    }
}
