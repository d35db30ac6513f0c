// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): coroutines and the message methods the frame loop calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _onEnabled;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Stop(); _coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in _coroutines.Where(c => c.Routine == routine).ToList()) StopCoroutine(co);
        }
        public void StopAllCoroutines() { foreach (var co in _coroutines.ToList()) StopCoroutine(co); }

        internal void EnabledChanged()
        {
            if (!gameObject.activeInHierarchy || !_awoken) return;
            if (enabled) Lifecycle.Enable(this); else Lifecycle.Disable(this);
        }
    }
}
