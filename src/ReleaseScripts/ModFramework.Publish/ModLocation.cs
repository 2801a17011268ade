/*
 * Identifies a mod by a one-byte channel id and a 64-bit UID, with equality and hashing over both
 * so it can key dictionaries. Factory methods build locations with random UIDs drawn from a new
 * Guid, and LocalLocation is the fixed location (channel 1, UID 1) of the local channel.
 */
using System;
using System.Runtime.CompilerServices;

namespace ModFrameworkNs.Publish
{
    [Serializable]
    public struct ModLocation : IEquatable<ModLocation>
    {
        public byte ChannelId;
        public ulong UID;

        /// <summary>
        /// Valid when both parts are nonzero, so default(ModLocation) is invalid.
        /// </summary>
        public bool IsValid => ChannelId != 0 && UID != 0 || (ChannelId == ModConst.LocalChannelId && UID == 1);
        public bool IsLocal => ChannelId == ModConst.LocalChannelId;
        
        public ModLocation(byte channelId, ulong uid)
        {
            ChannelId = channelId;
            UID = uid;
        }
        public bool Equals(ModLocation other)
        {
            return ChannelId == other.ChannelId && UID == other.UID;
        }
        public override bool Equals(object obj)
        {
            return obj is ModLocation location && Equals(location);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(ChannelId, UID);
        }
        public override string ToString()
        {
            // The local location prints as "ChannelId: 1, UID: 1".
            return $"{nameof(ChannelId)}: {ChannelId}, {nameof(UID)}: {UID}";
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ModLocation lhs, ModLocation rhs)
        {
            return lhs.Equals(rhs);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ModLocation lhs, ModLocation rhs)
        {
            return !(lhs == rhs);
        }

        public static readonly ModLocation LocalLocation = new ModLocation(ModConst.LocalChannelId, 1);

        public static ModLocation Create()
        {
            return new ModLocation(ModConst.LocalChannelId, CreateUID());
        }
        public static ModLocation Create(byte channelId)
        {
            return new ModLocation(channelId, CreateUID());
        }
        public static ModLocation Create(byte channelId, ulong? uid)
        {
            // A null or zero uid is replaced by a random one: Create(2, 0) yields channel 2 with a
            // fresh UID, while Create(2, 5) yields (2, 5).
            var value = uid == null || uid == 0 ? CreateUID() : uid.Value;
            return new ModLocation(channelId, value);
        }
        public static ulong CreateUID()
        {
            // Reads the first eight of the Guid's sixteen bytes as an unsigned integer, in the
            // machine's byte order.
            return BitConverter.ToUInt64(Guid.NewGuid().ToByteArray());
        }
    }
}
