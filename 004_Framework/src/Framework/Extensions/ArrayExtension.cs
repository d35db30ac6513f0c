/*
 * Null-tolerant array looping, plus wrap-around neighbour lookup that treats a list as a ring.
 */
using System;
using System.Collections.Generic;

namespace Framework.Extensions
{
    public static class ArrayExtension
    {
        public static void SafeArrayForEach<T>(this T[] array, Action<T> action)
        {
            if (array == null)
            {
                return;
            }

            for (int i = 0; i < array.Length; i++)
            {
                action(array[i]);
            }
        }

        public static T GetNextOrLoop<T>(this IList<T> list, int index)
        {
            // Index 4 of 5 gives 5 % 5 = 0; an empty list makes either lookup divide by zero and
            // throw DivideByZeroException.
            return list[(index + 1) % list.Count];
        }

        public static T GetPreviousOrLoop<T>(this IList<T> list, int index)
        {
            // Adding Count keeps the operand non-negative: index 0 of 5 gives (0 - 1 + 5) % 5 = 4.
            return list[(index - 1 + list.Count) % list.Count];
        }
    }
}
