// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent<T0> with runtime listeners that Invoke really calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.RemoveAll(l => l == call);
        public void RemoveAllListeners() => _listeners.Clear();

        // Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray()) listener(arg0);
        }
    }
}
