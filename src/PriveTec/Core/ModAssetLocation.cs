/*
 * A value key for an asset, made of its mod's location and a GUID string. Equality and hashing
 * cover both fields, so it works as a dictionary key. The extra operator pairs compare only the
 * mod part against a ModLocation, which ModAssetDict uses to find all assets of one mod.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ModFrameworkNs.Publish
{
    /// <summary>
    /// 模组资源位置
    /// </summary>
    [Serializable]
    public struct ModAssetLocation : IEquatable<ModAssetLocation>
    {
        public ModLocation ModLocation;

        public string AssetGuid;

        public ModAssetLocation(ModLocation modLocation, string assetGuid)
        {
            ModLocation = modLocation;
            AssetGuid = assetGuid;
        }

        /// <summary>
        /// Valid only if the mod location is valid and the GUID is neither null nor empty.
        /// </summary>
        public bool IsValid => ModLocation.IsValid && !string.IsNullOrEmpty(AssetGuid);

        public override string ToString()
        {
            return ModLocation + ", AssetGuid: " + AssetGuid;
        }

        public bool Equals(ModAssetLocation other)
        {
            // The GUID comparison is ordinal and case-sensitive.
            return ModLocation.Equals(other.ModLocation) && AssetGuid == other.AssetGuid;
        }

        public override bool Equals(object obj)
        {
            if (obj is ModAssetLocation other)
                return Equals(other);
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields that Equals compares, so values that compare equal hash the
            // same as long as ModLocation's own hash agrees with its Equals.
            return HashCode.Combine(ModLocation, AssetGuid);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ModAssetLocation lhs, ModAssetLocation rhs)
        {
            return lhs.Equals(rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ModAssetLocation lhs, ModAssetLocation rhs)
        {
            return !(lhs == rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ModAssetLocation lhs, ModLocation rhs)
        {
            // Ignores the GUID. For example, a location of (modA, "g1") equals modA, and so does
            // (modA, "g2").
            return lhs.ModLocation.Equals(rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ModAssetLocation lhs, ModLocation rhs)
        {
            return !(lhs == rhs);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ModLocation lhs, ModAssetLocation rhs)
        {
            return lhs.Equals(rhs.ModLocation);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ModLocation lhs, ModAssetLocation rhs)
        {
            return !(lhs == rhs);
        }
    }
}
