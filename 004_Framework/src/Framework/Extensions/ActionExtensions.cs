/*
 * Extension methods that invoke a delegate or dispose an object only when it is not null, so
 * callers can skip their own null checks.
 */
using System;

namespace Framework.Extensions
{
    public static class ActionExtensions
    {
        /// <summary>
        /// A null delegate, such as an event with no subscribers, is silently ignored instead of
        /// throwing.
        /// </summary>
        public static void SafeCall(this Action action)
        {
            if (action != null) action();
        }

        public static void SafeCall<T>(this Action<T> action, T arg1)
        {
            if (action != null) action(arg1);
        }

        public static void SafeCall<T, U>(this Action<T, U> action, T arg1, U arg2)
        {
            if (action != null) action(arg1, arg2);
        }

        public static void SafeCall<T, U, V>(this Action<T, U, V> action, T arg1, U arg2, V arg3)
        {
            if (action != null) action(arg1, arg2, arg3);
        }

        public static void SafeCall<T, U, V, W>(this Action<T, U, V, W> action, T arg1, U arg2, V arg3, W arg4)
        {
            if (action != null) action(arg1, arg2, arg3, arg4);
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, so writing x = x.SafeDispose()
        /// disposes x and clears it in one step.
        /// </summary>
        public static T SafeDispose<T>(this T me) where T : IDisposable
        {
            me?.Dispose();
            return default;
        }
    }
}
