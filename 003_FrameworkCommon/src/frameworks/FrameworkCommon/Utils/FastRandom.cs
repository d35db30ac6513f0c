/*
 * Xorshift generator with four 32-bit state words. The words are public fields so the state can be
 * serialized, and the four-argument constructor restores it exactly. The same seed and the same
 * salts replay the same results.
 */
using System;

namespace Framework.Common.Utils
{
    /// <summary>
    /// FastRandom class based on pseudo-random Xorshift algorithm.
    /// Full period: 2^128-1.
    /// </summary>
    /// <remarks>
    /// Based on http://www.jstatsoft.org/v08/i14/paper
    /// </remarks>
    [Serializable]
    public class FastRandom
    {
        private const double REAL_UNIT_INT = 1.0 / ((double)int.MaxValue + 1.0);

        private const uint Initial_Y = 842502087;
        private const uint Initial_Z = 3579807591;
        private const uint Initial_W = 273326509;

        public uint X;

        public uint Y;

        public uint Z;

        public uint W;

        public FastRandom()
        {
            // Time-based seed: generators made at the same tick produce the same sequence.
            this.X = (uint)Environment.TickCount;
            this.Y = Initial_Y;
            this.Z = Initial_Z;
            this.W = Initial_W;
        }

        public FastRandom(uint seed)
        {
            this.X = seed * 1073676287; // large prime number.
            this.Y = Initial_Y;
            this.Z = Initial_Z;
            this.W = Initial_W;
        }

        public FastRandom(uint x, uint y, uint z, uint w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        /// <summary>
        /// Returns a value from lowerBound up to, but not including, upperBound when upperBound is
        /// greater. A nonzero salt perturbs X before the step, while 0 leaves it unchanged. The new
        /// W is masked to 31 bits and scaled below 1. For example, a masked value of 2^30 with
        /// bounds 0 and 10 gives 5.
        /// </summary>
        public int Next(int lowerBound, int upperBound, uint salt = 0)
        {
            this.X += salt * 1073676287;
            var t = this.X ^ (this.X << 11);
            this.X = Y;
            this.Y = Z;
            this.Z = W;
            return lowerBound + (int)(REAL_UNIT_INT * (int.MaxValue & (this.W = this.W ^ (this.W >> 19) ^ (t ^ (t >> 8)))) * (upperBound - lowerBound));
        }

        public override string ToString()
        {
            return $"FastRandom X:{this.X}, Y:{this.Y}, Z:{this.Z}, W:{this.W}";
        }
    }
}
