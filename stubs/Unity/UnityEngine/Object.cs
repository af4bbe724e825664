// Stand-in for UnityEngine.Object: the base of everything the engine holds, with Unity's "destroyed equals null",
// Destroy (at the end of the frame, or after a delay), Instantiate as a copy of an object or a whole hierarchy,
// and the Find* look-ups over the objects alive in the loaded scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private static int s_NextId;
        private static readonly List<Object> s_Assets = new List<Object>();
        [NonSerialized] private readonly int m_InstanceId = Interlocked.Increment(ref s_NextId);
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyPending;
        private string m_Name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceId;

        // Objects that live outside the scenes (ScriptableObjects, materials, textures...) so the Find* calls see them.
        internal void RegisterAsset() { lock (s_Assets) s_Assets.Add(this); }

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => m_InstanceId;

        private static bool IsAlive(Object o) => o is not null && !o.m_Destroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b)
        {
            var aNull = !IsAlive(a);
            var bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj) || obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so a registered asset is destroyed like any other
        /// object; Unity refuses, with an error, to destroy an asset when the flag is false.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                case Component c: c.DestroyComponent(); break;
                default: obj.m_Destroyed = true; lock (s_Assets) s_Assets.Remove(obj); break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Here a child carries its whole root hierarchy into the DontDestroyOnLoad scene,
            // whereas Unity acts only on root GameObjects, or components on them, and logs a
            // warning for a child.
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        // --- Instantiate: a copy of the object; for a GameObject or component, of its whole hierarchy ---
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                var copy = (Object)CloneSerializable(original, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                copy.RegisterAsset();
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneGameObject(sourceObject, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component source && source is not Transform)
                    CopyFields(source, pair.Value, map, source.GetType());
            root.name = sourceObject.name + "(Clone)";

            var t = root.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            root.RefreshActive();
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CloneGameObject(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, source.transform.GetType(), source.activeSelf) { layer = source.layer, tag = source.tag, m_Live = false };
            map[source] = clone;
            map[source.transform] = clone.transform;
            source.transform.CopyTransformTo(clone.transform);
            foreach (var c in source.m_Components)
                if (c is not Transform)
                    map[c] = clone.AttachNew(c.GetType());
            foreach (Transform child in source.transform)
            {
                var childClone = CloneGameObject(child.gameObject, map);
                childClone.transform.AttachTo(clone.transform);
            }
            return clone;
        }

        // Unity copies serialized fields: public or [SerializeField], not [NonSerialized]; the engine's own stand-in
        // classes keep their state in plain fields, so all of theirs are copied except [NonSerialized] bookkeeping.
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var fields)) return fields;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && t.Assembly != typeof(Object).Assembly) continue;
                        if (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))
                            list.Add(f);
                    }
                return s_Fields[type] = list.ToArray();
            }
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, Type type)
        {
            foreach (var f in SerializedFields(type))
                if (TryCloneValue(f.GetValue(source), map, out var value))
                    f.SetValue(target, value);
        }

        private static bool TryCloneValue(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            switch (value)
            {
                case null: return true;
                case Object o: result = map.TryGetValue(o, out var mapped) ? mapped : o; return true;
                case string: return true;
                case Delegate: return false;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                        if (TryCloneValue(array.GetValue(i), map, out var item)) copy.SetValue(item, i);
                    result = copy;
                    return true;
            }
            var type = value.GetType();
            if (type.IsValueType) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(TryCloneValue(item, map, out var element) ? element : null);
                result = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(Object).Assembly) return false;
            result = CloneSerializable(value, map, false);
            return true;
        }

        private static object CloneSerializable(object value, Dictionary<object, object> map, bool isObject)
        {
            var type = value.GetType();
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, type);
            return copy;
        }

        // --- Find* ---
        internal static IEnumerable<Object> AllObjects(bool includeInactive)
        {
            foreach (var go in GameObject.AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                yield return go;
                foreach (var c in go.m_Components.ToArray()) yield return c;
            }
            Object[] assets;
            lock (s_Assets) assets = s_Assets.ToArray();
            foreach (var a in assets) yield return a;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        /// <summary>
        /// No Find* call here checks hideFlags, so objects marked DontSave are returned, while
        /// Unity's FindObjectsOfType leaves them out.
        /// </summary>
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => AllObjects(includeInactive).OfType<T>().FirstOrDefault(o => o);
        public static Object FindObjectOfType(Type type) => AllObjects(false).FirstOrDefault(o => type.IsInstanceOfType(o) && o);
        public static Object FindObjectOfType(Type type, bool includeInactive) => AllObjects(includeInactive).FirstOrDefault(o => type.IsInstanceOfType(o) && o);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => AllObjects(includeInactive).OfType<T>().Where(o => o).ToArray();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => AllObjects(includeInactive).Where(o => type.IsInstanceOfType(o) && o).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectOfType<T>(inactive == FindObjectsInactive.Include);
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectOfType<T>(inactive == FindObjectsInactive.Include);
        /// <summary>
        /// sortMode is ignored: results come in the order AllObjects yields them, each GameObject
        /// followed by its components and then the registered assets, while Unity sorts them by
        /// instance ID when InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
    }
}
