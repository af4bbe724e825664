// Stand-in for UnityEngine's coroutine handle and yield instructions (WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, WaitUntil and its CustomYieldInstruction base) and AsyncOperation;
// PlayerLoop.cs resumes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal double m_ResumeAt;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; m_Stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    // An operation that finishes on a later frame: scene loads, web requests. Yield it in a coroutine or await it.
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        private readonly List<Action> m_Continuations = new List<Action>();
        public bool isDone { get; private set; }
        /// <summary>
        /// Unity's AsyncOperation also has allowSceneActivation and priority, which this stub
        /// lacks.
        /// </summary>
        public float progress { get; internal set; }

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            m_Completed?.Invoke(this);
            foreach (var c in m_Continuations) c();
            m_Continuations.Clear();
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly AsyncOperation m_Op;
            internal Awaiter(AsyncOperation op) { m_Op = op; }
            public bool IsCompleted => m_Op.isDone;
            public void OnCompleted(Action continuation) { if (m_Op.isDone) continuation(); else m_Op.m_Continuations.Add(continuation); }
            public void GetResult() { }
        }
    }
}
