/*
 * Pairs a value of any type with the mod location it belongs to, so equal values from different
 * mods stay distinct. Equality, hashing and the == operators all compare channel, UID and value
 * together, and ToUniqueString flattens the three into one key string. Values given without a
 * location, through the one-argument constructor or the explicit cast, get the local location.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ModFrameworkNs.Publish
{
    [Serializable]
    public struct MUV<TValue> : IEquatable<MUV<TValue>>
    {
        public byte ChannelId;
        public ulong UID;
        public TValue Value;

        public ModLocation Location => new ModLocation(ChannelId, UID);
        /// <summary>
        /// True when both parts are nonzero; the local location (channel 1, UID 1) passes, while a
        /// default struct (0, 0) does not.
        /// </summary>
        public bool IsValid => ChannelId != 0 && UID != 0 || (ChannelId == ModConst.LocalChannelId && UID == 1);

        public MUV(TValue value) : this(ModLocation.LocalLocation, value)
        {
        }
        public MUV(ModLocation modLocation, TValue value)
        {
            ChannelId = modLocation.ChannelId;
            UID = modLocation.UID;
            Value = value;
        }

        public bool Equals(MUV<TValue> other)
        {
            return ChannelId == other.ChannelId && UID == other.UID && EqualityComparer<TValue>.Default.Equals(Value, other.Value);
        }
        public override bool Equals(object obj)
        {
            return obj is MUV<TValue> muv && Equals(muv);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(ChannelId, UID, Value);
        }
        public string ToUniqueString()
        {
            // For channel 1, UID 1 and Value "abc" this gives "1_1_abc".
            return $"{ChannelId}_{UID}_{Value}";
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(MUV<TValue> lhs, MUV<TValue> rhs)
        {
            return lhs.Equals(rhs);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(MUV<TValue> lhs, MUV<TValue> rhs)
        {
            return !(lhs == rhs);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static explicit operator MUV<TValue>(TValue value)
        {
            return new MUV<TValue>(ModLocation.LocalLocation, value);
        }
    }
}
