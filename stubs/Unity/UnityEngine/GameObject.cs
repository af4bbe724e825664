// Stand-in for UnityEngine.GameObject: a named object in a scene holding its components and its Transform,
// active in itself and in the hierarchy, starting and stopping its scripts as it is activated or destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        internal bool m_Live;
        private Scene m_Scene;
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), true)
        {
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal GameObject(string name, Type transformType, bool activeSelf)
        {
            this.name = name;
            m_ActiveSelf = activeSelf;
            m_Transform = (Transform)AttachNew(transformType);
            m_Scene = SceneManager.GetActiveScene();
            lock (s_All) s_All.Add(this);
            m_Live = activeSelf;
        }

        internal static GameObject[] AllGameObjects() { lock (s_All) return s_All.ToArray(); }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Scene scene => m_Scene;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshActive();
        }

        // Sends Awake/OnEnable or OnDisable to this object's and its children's scripts whose activity changed.
        internal void RefreshActive()
        {
            if (m_Destroyed) return;
            var now = activeInHierarchy;
            if (now != m_Live)
            {
                m_Live = now;
                foreach (var c in m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        if (now) mb.Activate();
                        else mb.Deactivate();
                    }
            }
            foreach (var child in m_Transform.Children()) child.gameObject.RefreshActive();
        }

        internal void MoveToScene(Scene scene)
        {
            m_Scene = scene;
            foreach (var child in m_Transform.Children()) child.gameObject.MoveToScene(scene);
        }

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && m_Transform is not RectTransform) ReplaceTransform(componentType);
                // Asking for a second Transform returns the existing one here, whereas Unity logs
                // an error and returns null; in both, adding a RectTransform replaces a plain
                // Transform.
                return m_Transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = AttachNew(componentType);
            if (m_Live && c is MonoBehaviour mb) mb.Activate();
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            var old = m_Transform;
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.m_GameObject = this;
            old.CopyTransformTo(replacement);
            var parent = old.parent;
            var index = parent != null ? old.GetSiblingIndex() : -1;
            foreach (var child in old.Children()) child.AttachTo(replacement);
            old.AttachTo(null);
            m_Components[m_Components.IndexOf(old)] = replacement;
            m_Transform = replacement;
            if (parent != null) { replacement.AttachTo(parent); replacement.SetSiblingIndex(index); }
            old.m_Destroyed = true;
        }

        // --- components ---
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public Component GetComponent(string type) => m_Components.FirstOrDefault(c => c.GetType().Name == type && !c.m_Destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in m_Transform.Children())
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return go;
        }

        internal IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInParent(Type type, bool includeInactive = false) => SelfAndAncestors(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }

        // --- look-ups ---
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                var match = true;
                for (var i = parts.Length - 2; i >= 0 && match; i--) { t = t.parent; match = t != null && t.name == parts[i]; }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(type);
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Quad: case PrimitiveType.Plane: go.AddComponent<MeshCollider>(); break;
                // Cylinder falls to this default and gets a BoxCollider here, whereas Unity's
                // cylinder primitive comes with a CapsuleCollider.
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        // --- destruction ---
        internal void DestroyHierarchy()
        {
            if (m_Destroyed) return;
            m_ActiveSelf = false;
            RefreshActive();
            foreach (var child in m_Transform.Children()) child.gameObject.DestroyHierarchy();
            foreach (var c in m_Components.ToArray()) c.DestroyComponent(true);
            m_Transform.AttachTo(null);
            m_Transform.m_Destroyed = true;
            m_Destroyed = true;
            lock (s_All) s_All.Remove(this);
        }
    }

}
