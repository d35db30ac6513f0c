// Stand-in for the Unity engine (UnityEngine.Hash128): a 128-bit hash written as 32 hex digits.
using System;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        private ulong u64_0;
        private ulong u64_1;

        public Hash128(ulong u64_0, ulong u64_1)
        {
            this.u64_0 = u64_0;
            this.u64_1 = u64_1;
        }

        public bool isValid => u64_0 != 0 || u64_1 != 0;

        public static Hash128 Parse(string hashString)
        {
            var bytes = new byte[16];
            if (hashString != null)
            {
                for (int i = 0; i < 32 && i < hashString.Length; i++)
                {
                    int nibble = Uri.IsHexDigit(hashString[i]) ? Uri.FromHex(hashString[i]) : 0;
                    bytes[i / 2] |= (byte)(i % 2 == 0 ? nibble << 4 : nibble);
                }
            }
            return new Hash128(BitConverter.ToUInt64(bytes, 0), BitConverter.ToUInt64(bytes, 8));
        }

        public override string ToString()
        {
            var sb = new StringBuilder(32);
            foreach (var b in BitConverter.GetBytes(u64_0)) sb.Append(b.ToString("x2"));
            foreach (var b in BitConverter.GetBytes(u64_1)) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public static bool operator ==(Hash128 a, Hash128 b) => a.u64_0 == b.u64_0 && a.u64_1 == b.u64_1;
        public static bool operator !=(Hash128 a, Hash128 b) => !(a == b);

        public bool Equals(Hash128 other) => this == other;
        public override bool Equals(object other) => other is Hash128 h && this == h;
        public override int GetHashCode() => u64_0.GetHashCode() ^ u64_1.GetHashCode();
    }
}
