// Stand-in for the Unity engine: coroutines and yield instructions, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour _owner;
        private object _waitingFor;
        private float _resumeAt;
        private int _yieldFrame; // a "yield return null" resumes in a later frame than the one it was yielded in
        internal IEnumerator Routine { get; }
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            Routine = routine;
            _stack.Push(routine);
        }

        internal void Stop() { Done = true; _stack.Clear(); }

        internal bool Ready(bool endOfFrame)
        {
            if (Done) return false;
            switch (_waitingFor)
            {
                case null: return !endOfFrame && Time.frameCount > _yieldFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= _resumeAt;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case Coroutine co: return !endOfFrame && co.Done;
                default: return !endOfFrame && Time.frameCount > _yieldFrame;
            }
        }

        // Runs the routine until its next yield (or its end).
        internal void Step()
        {
            while (!Done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (Done) return;
                if (!moved) { _stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { _stack.Push(nested); continue; }
                _waitingFor = current;
                _yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) _resumeAt = Time.time + w.Seconds;
                return;
            }
            Finish();
        }

        private void Finish() { Done = true; _stack.Clear(); _owner?._coroutines.Remove(this); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public AsyncOperation() { Engine.Register(this); }

        public bool isDone { get; private set; }
        public float progress { get; protected set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }

        protected void Complete()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            _completed?.Invoke(this);
        }

        protected internal virtual void Poll() { }
    }
}
