// Stand-in for the Unity engine: the player loop. Engine.Frame() runs one frame (Start, Update, coroutines, LateUpdate,
// end of frame, deferred Destroy); the start program and the tests step the game with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        private static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();

        public static bool Quitting { get; internal set; }

        internal static void Register(GameObject go) => _gameObjects.Add(go);
        internal static void Unregister(GameObject go) => _gameObjects.Remove(go);
        internal static void Register(AsyncOperation op) => _operations.Add(op);
        internal static void AddBehaviour(MonoBehaviour mb) => _behaviours.Add(mb);
        internal static void RemoveBehaviour(MonoBehaviour mb) => _behaviours.Remove(mb);
        internal static void ScheduleDestroy(Object obj, float at) => _destroyQueue.Add((obj, at));

        internal static IEnumerable<GameObject> AllGameObjects() => _gameObjects.Where(g => !g._destroyed && !g.IsAsset).ToList();
        internal static IEnumerable<GameObject> Roots() => AllGameObjects().Where(g => g.transform.parent == null);
        internal static IEnumerable<Object> AllObjects()
            => AllGameObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components.Where(c => !(c is Behaviour b) || b.enabled).Cast<Object>().Prepend(g));

        private static IEnumerable<MonoBehaviour> Running()
            => _behaviours.ToList().Where(mb => !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy);

        /// <summary>Runs one frame of the player loop, advancing the clocks by deltaTime seconds.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (Quitting) return;
            // This frame has no FixedUpdate, physics or rendering step, unlike Unity's player
            // loop, which runs FixedUpdate on a fixed timestep and renders each frame.
            Time.Advance(deltaTime);
            foreach (var op in _operations.ToList())
            {
                if (!op.isDone) op.Poll();
                if (op.isDone) _operations.Remove(op);
            }
            foreach (var mb in Running()) StartIfNeeded(mb);
            foreach (var mb in Running()) if (mb._started) Lifecycle.Call(mb, "Update");
            ResumeCoroutines(false);
            foreach (var mb in Running()) if (mb._started) Lifecycle.Call(mb, "LateUpdate");
            ResumeCoroutines(true);
            foreach (var d in _destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                _destroyQueue.Remove(d);
                d.obj.DestroyNow();
            }
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame(deltaTime);
            return condition();
        }

        private static void StartIfNeeded(MonoBehaviour mb)
        {
            if (mb._started) return;
            mb._started = true;
            if (Lifecycle.Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var mb in _behaviours.ToList())
                foreach (var co in mb._coroutines.ToList())
                    if (!mb._destroyed && co.Ready(endOfFrame)) co.Step();
        }

        /// <summary>The window gains or loses focus: OnApplicationFocus on every running behaviour.</summary>
        public static void SetFocus(bool focus)
        {
            Application.isFocused = focus;
            foreach (var mb in Running()) Lifecycle.Call(mb, "OnApplicationFocus", focus);
        }

        public static void SetPause(bool pause)
        {
            foreach (var mb in Running()) Lifecycle.Call(mb, "OnApplicationPause", pause);
        }

        internal static void Quit()
        {
            // Quit only sends OnApplicationQuit and sets Quitting, after which Frame returns at
            // once; Unity goes on to disable and destroy every object, calling OnDisable and
            // OnDestroy, and ends the player.
            if (Quitting) return;
            foreach (var mb in Running()) Lifecycle.Call(mb, "OnApplicationQuit");
            Quitting = true;
        }

        /// <summary>Destroys every object and starts a fresh world (used between tests).</summary>
        public static void Reset()
        {
            foreach (var g in _gameObjects.ToList().Where(g => g.transform.parent == null)) g.DestroyNow();
            _gameObjects.Clear();
            _behaviours.Clear();
            _operations.Clear();
            _destroyQueue.Clear();
            Quitting = false;
        }
    }
}
