/*
 * Ties a string to the mod location it belongs to, so identical strings from different mods
 * compare unequal. Equality and hashing cover both the location and the string, and the string is
 * compared by ordinal ==.
 */
using System;
using System.Runtime.CompilerServices;

namespace ModFrameworkNs.Publish
{
    [Serializable]
    public struct ModUniqueString : IEquatable<ModUniqueString>
    {
        public ModLocation Location;
        public string Value;

        public ModUniqueString(ModLocation modLocation, string value)
        {
            Location = modLocation;
            Value = value;
        }
        public bool Equals(ModUniqueString other)
        {
            return Location.Equals(other.Location) && Value == other.Value;
        }
        public override bool Equals(object obj)
        {
            return obj is ModUniqueString str && Equals(str);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(Location, Value);
        }
        public string ToUniqueString()
        {
            // Same format as MUV.ToUniqueString: channel 1, UID 1 and "name" give "1_1_name"; a
            // null Value leaves the last part empty.
            return $"{Location.ChannelId}_{Location.UID}_{Value}";
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ModUniqueString lhs, ModUniqueString rhs)
        {
            return lhs.Equals(rhs);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ModUniqueString lhs, ModUniqueString rhs)
        {
            return !(lhs == rhs);
        }
    }
}
