/*
 * Keeps one static multicast delegate per message type T in the nested generic Container, so
 * Register, Unregister and Raise for one T share that delegate. Handlers run only for the exact T
 * used in Raise.
 */
using System;

namespace Framework.Events
{
    public static class DomainEvents
    {
        public static void Register<T>(Action<T> handler)
        {
            // Removing before adding means registering the same handler twice still calls it once
            // per Raise.
            Container<T>.Delegates -= handler; 
            Container<T>.Delegates += handler;
        }

        public static void Unregister<T>(Action<T> handler)
        {
            Container<T>.Delegates -= handler;
        }

        public static void Raise<T>(T message)
        {
            Container<T>.Delegates(message);
        }

        private static class Container<T>
        {
            /// <summary>
            /// The empty starting lambda is never removed, so Raise with no handlers does nothing
            /// instead of throwing.
            /// </summary>
            internal static Action<T> Delegates = a => { };
        }
    }
}
