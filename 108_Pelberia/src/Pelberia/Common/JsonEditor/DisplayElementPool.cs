/*
 * Recycles display elements between layout passes, keyed by the object each one shows. A pass
 * first calls MarkUsedForReuse to mark every live element. It then calls UseInstance or KeepUsing
 * for each object still on screen, which clears that object's mark. Finally MoveMarkedToUnused
 * deactivates the leftovers and parks them under the pool parent for later reuse. Disposing
 * destroys every pooled and live GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayElementPool<T> : IDisposable where T: DisplayBase
    {
        /// <summary>
        /// The field is static in a generic class, so pools of the same element type share one
        /// counter. Starting at -1 makes the first instance 0, and recycled instances keep their
        /// number.
        /// </summary>
        private static long _globalDisplayCounter = -1;
        public T Prefab;

        private readonly RectTransform _poolParent;
        private readonly Stack<T> _unused = new Stack<T>();
        private readonly Dictionary<object, T> _used = new Dictionary<object, T>();
        private HashSet<object> _markedForReuse = new HashSet<object>();

        public DisplayElementPool(T prefab, RectTransform poolParent)
        {
            Prefab = prefab;
            _poolParent = poolParent;
        }

        /// <summary>
        /// Returns false when the user already has an element and hands back that one. Returns true
        /// when an element was taken from the stack or newly instantiated, which means the caller
        /// still has to set it up.
        /// </summary>
        public bool UseInstance<S>(object user, out S sEntry, RectTransform contentParent) where S: T
        {
            if (_used.TryGetValue(user, out T entry))
            {
                // A null here means the stored element is not an S or has been destroyed.
                sEntry = entry as S;
                _markedForReuse.Remove(user);
                if (sEntry == null)
                {
                    // This is a serious error
                    Debug.LogError("Returning destroyed DisplayBase " + entry.Counter);
                }
                return false;
            }
            if (_unused.Count > 0)
            {
                sEntry = _unused.Pop() as S;
                sEntry.transform.SetParent(contentParent);
                sEntry.gameObject.SetActive(true);
            }
            else
            {
                sEntry = UnityEngine.Object.Instantiate(Prefab, contentParent) as S;
                sEntry.Counter = ++_globalDisplayCounter;
            }
            _used[user] = sEntry;
            // The name is reset on every use, recycled instances included, to the prefab name in
            // brackets.
            sEntry.name = "[" + Prefab.name + "]";
            return true;
        }

        public void KeepUsing(object user)
        {
            if (!_used.TryGetValue(user, out _))
            {
                Debug.LogError("UI for " + user + " already recycled");
                return;
            }
            _markedForReuse.Remove(user);
        }

        public void MarkUsedForReuse()
        {
            _markedForReuse = new HashSet<object>(_used.Keys);
            foreach (var kvp in _used)
            {
                _markedForReuse.Add(kvp.Key);
            }
        }

        public void MoveMarkedToUnused()
        {
            foreach (object key in _markedForReuse)
            {
                var entry = _used[key];
                // PreSetUnused runs while the element is still active and under its content
                // parent, and external references are cut only after it is parked.
                entry.PreSetUnused();
                _used.Remove(key);
                entry.gameObject.SetActive(false);
                entry.transform.SetParent(_poolParent);
                entry.RemoveFromExternalReferences();
                _unused.Push(entry);
            }
            _markedForReuse.Clear();
        }

        private void ReleaseUnmanagedResources()
        {
            foreach (var unused in _unused)
            {
                UnityEngine.Object.Destroy(unused.gameObject);
            }
            _unused.Clear();
            foreach (var used in _used)
            {
                // This destroys the GameObject, like the unused branch above.
                UnityEngine.Object.Destroy(used.Value.gameObject);
            }
            _used.Clear();
        }

        public void Dispose()
        {
            ReleaseUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        ~DisplayElementPool()
        {
            ReleaseUnmanagedResources();
        }
    }
}
