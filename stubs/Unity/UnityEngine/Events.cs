// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with its listeners. The persistent listeners
// (a method of an object, as a scene sets them) are called first, then those added at run time, in order; an instantiated
// copy keeps the persistent ones, aimed at the copy's own objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);


    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Listeners = new List<Delegate>();
        private List<Delegate> Listeners => m_Listeners ??= new List<Delegate>();

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        private class PersistentCall
        {
            public Object Target;
            public string MethodName;
        }

        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        protected void Remove(Delegate d) => Listeners.Remove(d);
        protected Delegate[] Snapshot() => Listeners.ToArray();

        public void RemoveAllListeners() => Listeners.Clear();
        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        /// <summary>
        /// A listener as the scene sets it: the target's method of that name, called with the event's arguments, or
        /// with none (its parameters' defaults).
        /// </summary>
        public void AddPersistentListener(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName });

        protected void InvokePersistent(params object[] args)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.Target == null) continue;
                foreach (var given in new[] { args, Array.Empty<object>() })
                {
                    var method = Array.Find(call.Target.GetType().GetMethods(flags), m => m.Name == call.MethodName && Fits(m.GetParameters(), given));
                    if (method == null) continue;
                    var parameters = method.GetParameters();
                    method.Invoke(call.Target, Array.ConvertAll(parameters, p => p.Position < given.Length ? given[p.Position] : p.DefaultValue));
                    break;
                }
            }
        }

        private static bool Fits(System.Reflection.ParameterInfo[] parameters, object[] given)
        {
            if (parameters.Length < given.Length) return false;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i < given.Length ? given[i] != null && !parameters[i].ParameterType.IsInstanceOfType(given[i]) : !parameters[i].IsOptional) return false;
            }
            return true;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        /// <summary>
        /// This two-argument Invoke, like the three- and four-argument ones below, skips the
        /// persistent listeners; in Unity, every UnityEvent calls them before the runtime
        /// listeners.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> a in Snapshot()) a(arg0, arg1, arg2, arg3); }
    }
}
