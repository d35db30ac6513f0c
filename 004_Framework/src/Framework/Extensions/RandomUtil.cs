/*
 * Wraps one shared NoiseRandom behind static helpers, so every draw here and in ListExtensions'
 * Shuffle and GetRandomElement uses the same instance.
 */
using System.Collections.Generic;
using Framework.Common.Utils;

namespace Framework.Extensions
{
    public static class RandomUtil
    {
        public static NoiseRandom Random { get; } = new NoiseRandom();

        private static int _seedCounter;

        public static float Float(float min, float max, uint salt = 0u) => Random.Float(min, max, salt);

        public static bool RandomBool() => Random.Int(0, 2) == 1;

        public static T PickOne<T>()
        {
            // T must be an enum type, otherwise Enum.GetValues throws ArgumentException.
            var values = System.Enum.GetValues(typeof(T));
            var index = Random.Int(0, values.Length);
            return (T)values.GetValue(index);
        }
        public static T PickOne<T>(T[] values)
        {   
            var index = Random.Int(0, values.Length);
            return values[index];
        }

        public static T PickOne<T>(IList<T> values)
        {
            var index = Random.Int(0, values.Count);
            return values[index];
        }

        public static int Int(int minInclusiveValue, int maxExclusiveValue, uint salt = 0u) => Random.Int(minInclusiveValue, maxExclusiveValue, salt);
    }
}
