/*
 * Watches an int, bool or enum observable and calls one callback whenever its value, taken as an
 * int, equals the configured state. Listeners are registered for all three types, and each one
 * funnels into the int comparison. Evaluate performs the same test on demand.
 */
using Framework.Extensions;
using System;
using UnityEngine;


namespace Framework.Mvvm
{
    [Serializable]
    public class ObserverState : IDisposable
    {
        [SerializeField]
        [Observes(typeof(int), typeof(bool), typeof(Enum))]
        private Observer _observer;

        [SerializeField]
        [ObserverDropDown(nameof(_observer))]
        private int _state;

        private Action _onMatch;

        public void AddListener(Action onMatch)
        {
            // Each call replaces the previous callback rather than adding another one.
            _onMatch = onMatch;
            _observer.AddListener<int>(OnChange);
            _observer.AddListener<bool>(OnChange);
            _observer.AddListener<Enum>(OnChange);
        }


        void OnChange(int i)
        {
            if (i == _state)
            {
                _onMatch.SafeCall();
            }
        }

        void OnChange(bool b)
        {
            // True maps to 1 and false to 0, so a state of 1 matches true.
            OnChange(b ? 1 : 0);
        }

        void OnChange(Enum e)
        {
            // The enum's int value is read back from the observer instead of being converted from
            // the argument.
            OnChange(_observer.GetValue<int>());
        }

        public bool Evaluate()
        {
            var i = _observer.GetValueType() == typeof(bool) ? (_observer.GetValue<bool>() ? 1 : 0) : _observer.GetValue<int>();


            return i == _state;
        }

        public void Dispose()
        {
            _onMatch = null;
            _observer.Dispose();
        }
    }
}
