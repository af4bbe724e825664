// Stand-in for the Unity player's frame loop. Not a Unity type: the host that runs the scripts calls
// PlayerLoop.RunFrame() once a frame (or Run to loop). Each frame it advances Time, runs the continuations that
// async code posted to the main thread, calls Start on new scripts, FixedUpdate, Update, resumes coroutines,
// LateUpdate, the end-of-frame coroutines, and then the destroys of the frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double at)> s_Destroys = new List<(Object, double)>();
        private static readonly List<Action> s_NextFrame = new List<Action>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_LastFrame;
        private static double s_FixedAccumulator;

        /// <summary>Scene paths of the build, in build-index order (Unity reads them from the build settings).</summary>
        public static List<string> BuildScenes { get; } = new List<string>();

        /// <summary>Set once Application.Quit was called: the host stops calling RunFrame.</summary>
        public static bool QuitRequested { get; private set; }


        /// <summary>Runs one frame. Without a delta time the real time since the previous frame is used.</summary>
        public static void RunFrame(float? deltaTime = null)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_Context);
            try
            {
                var now = s_Clock.Elapsed.TotalSeconds;
                var dt = deltaTime ?? (float)Math.Min(now - s_LastFrame, Time.maximumDeltaTime);
                s_LastFrame = now;
                Time.Advance(dt);
                Input.BeginFrame();

                Action[] next;
                lock (s_NextFrame) { next = s_NextFrame.ToArray(); s_NextFrame.Clear(); }
                foreach (var action in next) action();
                s_Context.Drain();

                foreach (var mb in Live()) if (!mb.m_Started && mb.m_EnableCalled) { mb.m_Started = true; mb.Send("Start"); }

                s_FixedAccumulator += Time.deltaTime;
                var steps = 0;
                while (s_FixedAccumulator >= Time.fixedDeltaTime && steps++ < 5)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    foreach (var mb in Live()) if (mb.m_Started) mb.Send("FixedUpdate");
                    ResumeCoroutines(c => c.m_Waiting is WaitForFixedUpdate);
                }

                foreach (var mb in Live()) if (mb.m_Started) mb.Send("Update");
                ResumeCoroutines(IsReady);
                foreach (var mb in Live()) if (mb.m_Started) mb.Send("LateUpdate");
                Application.RaiseBeforeRender();
                ResumeCoroutines(c => c.m_Waiting is WaitForEndOfFrame);
                RunDestroys();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs frames until the condition holds, Application.Quit is called, or the time (real seconds) runs out.</summary>
        public static bool Run(Func<bool> until, float timeoutSeconds = 10f, int frameMilliseconds = 16)
        {
            var end = s_Clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!QuitRequested && s_Clock.Elapsed.TotalSeconds < end)
            {
                RunFrame();
                if (until != null && until()) return true;
                Thread.Sleep(frameMilliseconds);
            }
            return until == null;
        }

        /// <summary>The window gained or lost the focus: the scripts hear OnApplicationFocus.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (var mb in Live()) mb.Send("OnApplicationFocus", focus);
            Application.RaiseFocusChanged(focus);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var mb in Live()) mb.Send("OnApplicationQuit");
            Application.RaiseQuitting();
        }

        internal static void OnNextFrame(Action action) { lock (s_NextFrame) s_NextFrame.Add(action); }

        private static MonoBehaviour[] Live()
        {
            lock (s_Behaviours) return s_Behaviours.Where(b => b.m_EnableCalled && !b.m_Destroyed).ToArray();
        }

        internal static void Register(MonoBehaviour mb) { lock (s_Behaviours) s_Behaviours.Add(mb); }
        internal static void Unregister(MonoBehaviour mb) { lock (s_Behaviours) s_Behaviours.Remove(mb); }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            Step(c);
            if (!c.m_Done) s_Coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        private static bool IsReady(Coroutine c) => c.m_Waiting switch
        {
            WaitForEndOfFrame or WaitForFixedUpdate => false,
            WaitForSeconds => Time.timeAsDouble >= c.m_ResumeAt,
            CustomYieldInstruction y => !y.keepWaiting,
            Coroutine other => other.m_Done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        private static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || !ready(c)) continue;
                Step(c);
                if (c.m_Done) s_Coroutines.Remove(c);
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in it.
        private static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); c.m_Done = true; return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    c.m_Waiting = null;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && current is not CustomYieldInstruction) { c.m_Stack.Push(nested); continue; }
                c.m_Waiting = current;
                if (current is WaitForSeconds w) c.m_ResumeAt = Time.timeAsDouble + w.m_Seconds;
                return;
            }
        }

        // --- Destroy ---
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (s_Destroys) s_Destroys.Add((obj, Time.timeAsDouble + delay));
        }

        private static void RunDestroys()
        {
            (Object obj, double at)[] due;
            lock (s_Destroys) { due = s_Destroys.Where(d => d.at <= Time.timeAsDouble).ToArray(); s_Destroys.RemoveAll(d => d.at <= Time.timeAsDouble); }
            foreach (var d in due) Object.DestroyImmediate(d.obj);
        }

        // The main thread's queue: what async code posts runs at the start of the next frame.
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                var count = m_Queue.Count;
                while (count-- > 0 && m_Queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
