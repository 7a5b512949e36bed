// Заглушка движка Unity (a stand-in for the Unity engine): кадры, время, сообщения и корутины.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Цикл кадров: шаг фиксированный, 0.02 с
    public static class Frames
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double time)> _destroyLater = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), (MethodInfo method, bool takesArgument)> _methods = new Dictionary<(Type, string), (MethodInfo, bool)>();

        internal static int Count;
        internal static double Now;

        public static void Step()
        {
            SceneManager.LoadPending();

            foreach (var behaviour in Behaviours().Where(b => !b._awoken))
            {
                behaviour._awoken = true;
                Send(behaviour, "Awake");
            }

            foreach (var behaviour in Behaviours().Where(b => b._awoken && !b._started && b.enabled))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }

            Count++;
            Now = Count * (double)Time.fixedDeltaTime;

            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame as real time demands.
            Call("FixedUpdate");
            Physics2D.Simulate(Time.fixedDeltaTime);
            Call("Update");

            foreach (var routine in _coroutines.ToList())
            {
                if (routine.IsReady)
                    routine.MoveNext();
            }
            _coroutines.RemoveAll(r => r.IsDone);

            // Animators here only fire the events added with AddEvent; no states or clips are
            // played, unlike Unity.
            foreach (var animator in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
                animator.Advance(Time.deltaTime);

            Call("LateUpdate");

            foreach (var (target, time) in _destroyLater.Where(d => d.time <= Now + 1e-6).ToList())
            {
                _destroyLater.Remove((target, time));
                Object.Destroy(target);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i > 0; i--)
                Step();
        }

        // Пустой мир: без объектов, сцен и времени
        public static void Reset()
        {
            Objects.ToList().ForEach(o => o.DestroyNow());
            _coroutines.Clear();
            _destroyLater.Clear();
            Count = 0;
            Now = 0;
            SceneManager.Reset();
            Physics2D.Reset();
        }

        internal static void DestroyLater(Object target, float t)
        {
            _destroyLater.Add((target, Now + t));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            Type type = behaviour.GetType();
            if (!_methods.TryGetValue((type, message), out var found))
            {
                MethodInfo info = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _methods[(type, message)] = found = (info, info?.GetParameters().Length > 0);
            }

            // DoNotWrapExceptions lets an exception from a script escape the whole step, unlike
            // Unity, which logs it and goes on with the other scripts.
            if (found.method != null)
                found.method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, found.takesArgument ? new[] { argument } : null, null);
        }

        // Сообщение всем скриптам объекта, как SendMessage
        internal static void SendToObject(GameObject target, string message, object argument)
        {
            if (!target || !target.activeInHierarchy)
                return;

            foreach (var behaviour in target._components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, argument);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Call(string message)
        {
            foreach (var behaviour in Behaviours())
            {
                if (behaviour && behaviour._started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message);
            }
        }
    }

    public static class Time
    {
        public static float time => (float)Frames.Now;

        /// <summary>
        /// Always 0.02 here; in Unity deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;

        public static float fixedDeltaTime => 0.02f;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
        private object _wait;
        private double _since;
        private int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routines.Push(routine);
        }

        // Объект уничтожен или выключен: корутина остановлена
        internal bool IsDone => _routines.Count == 0 || !_owner || !_owner.gameObject.activeInHierarchy;

        internal bool IsReady => !IsDone && Frames.Count > _frame && _wait switch
        {
            WaitForSeconds wait => Frames.Now >= _since + wait._seconds - 1e-6,
            Coroutine inner => inner.IsDone,
            _ => true
        };

        internal void Stop()
        {
            _routines.Clear();
        }

        internal void MoveNext()
        {
            while (!IsDone)
            {
                IEnumerator routine = _routines.Peek();
                bool running = routine.MoveNext();
                if (IsDone)
                    return;

                if (!running)
                {
                    _routines.Pop();
                    continue;
                }

                if (routine.Current is IEnumerator inner)
                {
                    _routines.Push(inner);
                    continue;
                }

                _wait = routine.Current;
                _since = Frames.Now;
                _frame = Frames.Count;
                return;
            }
        }
    }
}
