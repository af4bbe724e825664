using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, or that must keep them going while its own object is
    /// inactive. A coroutine may be started for an owner, so the owner can stop all of its own at once. The static
    /// helpers build small routines (run after seconds, at the end of a frame, in a chain) for StartCoroutine.
    /// </summary>
    public class CoroutineRunner : MonoSingleton<CoroutineRunner>
    {
        private readonly Dictionary<object, List<Coroutine>> _ownedCoroutines = new Dictionary<object, List<Coroutine>>();
        private readonly ConcurrentQueue<Action> _mainThreadActions = new ConcurrentQueue<Action>();

        public static Coroutine StartCoroutine(IEnumerator routine, object owner = null)
        {
            CoroutineRunner runner = Instance;
            if (owner == null)
            {
                return runner.StartRoutine(routine);
            }

            Coroutine coroutine = null;
            coroutine = runner.StartRoutine(Owned(routine, () => runner.Forget(owner, coroutine)));
            if (coroutine != null)
            {
                if (!runner._ownedCoroutines.TryGetValue(owner, out var list))
                {
                    runner._ownedCoroutines[owner] = list = new List<Coroutine>();
                }
                list.Add(coroutine);
            }
            return coroutine;
        }

        public static void StopCoroutine(Coroutine coroutine, object owner = null)
        {
            CoroutineRunner runner = SafeInstance;
            if (runner == null || coroutine == null) return;
            runner.StopRoutine(coroutine);
            if (owner != null) runner.Forget(owner, coroutine);
        }

        /// <summary>Stops every coroutine started for the owner.</summary>
        public static void StopAllCoroutines(object owner)
        {
            CoroutineRunner runner = SafeInstance;
            if (runner == null || owner == null) return;
            if (!runner._ownedCoroutines.Remove(owner, out var list)) return;
            foreach (Coroutine coroutine in list) runner.StopRoutine(coroutine);
        }

        /// <summary>Runs the action on the main thread at the next Update; safe to call from any thread.</summary>
        public void EnqueueOnMainThread(Action action)
        {
            _mainThreadActions.Enqueue(action);
        }

        /// <summary>Completes once the current frame has ended.</summary>
        public Task WaitForEndOfFrameAsync()
        {
            var completion = new TaskCompletionSource<bool>();
            StartRoutine(RunAtEndOfFrame(() => completion.SetResult(true)));
            return completion.Task;
        }

        private void Update()
        {
            while (_mainThreadActions.TryDequeue(out Action action))
            {
                action?.Invoke();
            }
        }

        private Coroutine StartRoutine(IEnumerator routine) => base.StartCoroutine(routine);

        private void StopRoutine(Coroutine coroutine) => base.StopCoroutine(coroutine);

        private void Forget(object owner, Coroutine coroutine)
        {
            if (_ownedCoroutines.TryGetValue(owner, out var list) && list.Remove(coroutine) && list.Count == 0)
            {
                _ownedCoroutines.Remove(owner);
            }
        }

        private static IEnumerator Owned(IEnumerator routine, Action onDone)
        {
            yield return routine;
            onDone();
        }

        public static IEnumerator Run(Action action)
        {
            action?.Invoke();
            yield break;
        }

        /// <summary>Runs the routines one after the other.</summary>
        public static IEnumerator Chain(params IEnumerator[] routines)
        {
            foreach (IEnumerator routine in routines)
            {
                yield return routine;
            }
        }

        public static IEnumerator WaitForFixedUpdate()
        {
            yield return new UnityEngine.WaitForFixedUpdate();
        }

        public static IEnumerator RunAfterSeconds(Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }

        public static IEnumerator RunAtEndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            action?.Invoke();
        }

        /// <summary>Waits out the current frame and runs the action at the end of the next one.</summary>
        public static IEnumerator RunAtEndOfNextFrame(Action action)
        {
            yield return null;
            yield return new WaitForEndOfFrame();
            action?.Invoke();
        }

        public static IEnumerator RunAtEndOfFrames(Action action, int frames)
        {
            for (int i = 1; i < frames; i++)
            {
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            action?.Invoke();
        }
    }
}
