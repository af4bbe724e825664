// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject; scripts get
// Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable and OnDestroy from the player loop
// (PlayerLoop.cs), and run coroutines on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
        public bool CompareTag(string t) => m_GameObject.tag == t;

        /// <summary>
        /// A destroyed component keeps its m_GameObject here, so these look-ups still answer after
        /// DestroyComponent; Unity throws MissingReferenceException when a destroyed component is
        /// used.
        /// </summary>
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public Component GetComponent(string type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => m_GameObject.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => m_GameObject.GetComponentInParent(type, includeInactive);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInParent(includeInactive, results);


        internal virtual void DestroyComponent(bool withGameObject = false)
        {
            if (m_Destroyed) return;
            if (this is Transform && !withGameObject) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (this is MonoBehaviour mb) mb.Deactivate(true);
            m_Destroyed = true;
            if (!withGameObject) m_GameObject.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.m_Live)
                {
                    if (value) mb.Activate();
                    else mb.Disable();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_EnableCalled, m_Started;


        // Awake once, then OnEnable when enabled, as the object becomes active.
        internal void Activate()
        {
            if (m_Destroyed) return;
            if (!m_Awoken) { m_Awoken = true; Send("Awake"); }
            if (enabled && !m_EnableCalled && !m_Destroyed && m_GameObject.m_Live) { m_EnableCalled = true; Send("OnEnable"); }
        }

        internal void Disable()
        {
            if (!m_EnableCalled) return;
            m_EnableCalled = false;
            Send("OnDisable");
        }

        // OnDisable as the object goes inactive (coroutines stop with it); OnDestroy when it is destroyed after an Awake.
        internal void Deactivate(bool destroying = false)
        {
            Disable();
            StopAllCoroutines();
            if (!destroying) return;
            if (m_Awoken) Send("OnDestroy");
            PlayerLoop.Unregister(this);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return s_Messages[(type, name)] = m;
            }
        }

        // Calls a message method of the script if it has one; an exception is logged, as Unity does, and the loop goes on.
        internal bool Send(string name, object argument = null)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
            return true;
        }

        // --- coroutines ---
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMessage(GetType(), methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        /// <summary>
        /// Coroutines stop here by handle, by enumerator or all at once; Unity also has
        /// StopCoroutine(string methodName), which this stub lacks.
        /// </summary>
        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutines(this, c => c.m_Routine == routine);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, c => true);


    }
}
