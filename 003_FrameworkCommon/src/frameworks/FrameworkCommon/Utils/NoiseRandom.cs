/*
 * Hash-based generator: each output depends only on Seed, Position and salt. Every draw increments
 * Position, so storing Seed and Position is enough to resume the same stream. Any position can
 * also be sampled directly through Randomize without advancing.
 */
using System;

namespace Framework.Common.Utils
{
    /// <summary>
    /// NoiseRandom based on pseudo-random noise algorithm from GDC 2016, containing no iterative state.
    /// </summary>
    [Serializable]
    public class NoiseRandom
    {
        private const uint BIT_NOISE1 = 0xB5297A4D;
        private const uint BIT_NOISE2 = 0x68E31DA4;
        private const uint BIT_NOISE3 = 0x1B56C4E9;

        public uint Position;
        public uint Seed;

        public NoiseRandom(uint seed, uint position)
        {
            SetSeedAndPosition(seed, position);
        }

        public NoiseRandom()
        {
            uint seed = (uint)Environment.TickCount;
            SetSeedAndPosition(seed, 0);
        }

        public void SetSeedAndPosition(uint seed, uint position)
        {
            Position = position;
            Seed = seed;
        }

        /// <summary>
        /// Maps a draw into the range by modulo. For example, draw 17 with bounds 3 and 8 gives
        /// amount 5, then 17 % 5 = 2, plus 3 = 5. Equal bounds divide by zero and throw.
        /// </summary>
        public int Int(int lowerBoundInclusive, int upperBoundExclusive, uint salt = 0)
        {
            var amount = upperBoundExclusive - lowerBoundInclusive;
            return (int) (NextUint(salt) % amount) + lowerBoundInclusive;
        }

        /// <summary>
        /// Dividing by uint.MaxValue can yield exactly 1, so upperBoundInclusive is reachable.
        /// </summary>
        public float Float(float lowerBoundInclusive, float upperBoundInclusive, uint salt = 0)
        {
            var amount = upperBoundInclusive - lowerBoundInclusive;
            return (float) (NextDouble(salt) * amount) + lowerBoundInclusive;
        }

        public double NextDouble(uint salt = 0)
        {
            return NextUint(salt) / (double)uint.MaxValue;
        }

        public uint NextUint(uint salt = 0)
        {
            // The post-increment means the draw uses the current Position, then advances it.
            // Wraparound follows uint arithmetic.
            return Randomize(Seed, Position++, salt);
        }

        /// <summary>
        /// Mixes the position with the first constant, adds seed plus salt, then runs shift, xor,
        /// add and multiply rounds so nearby positions give unrelated bits. It does not modify any
        /// field.
        /// </summary>
        public uint Randomize(uint seed, uint position, uint salt)
        {
            var mangledBits = position * BIT_NOISE1 + (seed + salt);
            mangledBits = (mangledBits ^ (mangledBits >> 8)) + BIT_NOISE2;
            mangledBits = (mangledBits ^ (mangledBits << 8)) * BIT_NOISE3;
            mangledBits ^= mangledBits >> 8;
            return mangledBits;
        }
    }
}
