/*
 * Walks an object graph depth-first by reflection and calls the overridable Update hook on every
 * non-null object it reaches. Lists are walked element by element, and other objects field by
 * field using the field sets from DisplayTypeInfo. Values of simple types, as decided by
 * IsSimpleType, are reported but not entered. While walking, CurrentPaths holds the field names
 * and list indices from the root to the current object, and ParentTypes and ParentValues hold the
 * current object and its ancestors, so a subclass can read them inside Update. SimpleTraverse
 * wraps all this for callers that only need one callback per object.
 */
using Pelberia.Common.JsonEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class TraverseInfo
    {
        // These types are just written out as minimal info, we don't want to traverse them further
        static Type[] _simpleTypes =
        {
            typeof(UnityEngine.Object), // any unity object

            // Common Unity types
            typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32),
            typeof(Rect), typeof(RectInt), typeof(Bounds), typeof(BoundsInt),
            typeof(Matrix4x4), typeof(AnimationCurve), typeof(Gradient)
        };
        /// <summary>
        /// Results are cached per type, so the assignability scan over _simpleTypes runs at most
        /// once for each type.
        /// </summary>
        static Dictionary<Type, bool> _simpleTypeCache = new Dictionary<Type, bool>();

        public static bool IsSimpleType(Type type)
        {
            if (_simpleTypeCache.TryGetValue(type, out var v))
            {
                return v;
            }

            v = false;

            // Arrays count as simple here, yet TraverseRecursive still walks them because its
            // IList check comes before this test.
            if (type.IsEnum || type == typeof(string) || type.IsArray || type.IsPrimitive)
            {
                v = true;
            }
            else
            {
                foreach (var t in _simpleTypes)
                {
                    if (t.IsAssignableFrom(type))
                    {
                        v = true;
                        break;
                    }
                }
            }

            _simpleTypeCache[type] = v;
            return v;
        }

        protected List<string> CurrentPaths = new List<string>();
        /// <summary>
        /// For example, field "items", then index 2, then field "name" gives "items.2.name".
        /// </summary>
        protected string CurrentPath => string.Join(".", CurrentPaths);

        protected List<object> ParentValues = new List<object>();
        protected List<Type> ParentTypes = new List<Type>();

        protected virtual void Update(object obj)
        {
        }

        /// <summary>
        /// Clears the path and parent stacks first, so the same instance can be reused for several
        /// traversals.
        /// </summary>
        public void Traverse(object obj, bool includeIgnored)
        {
            CurrentPaths.Clear();
            ParentTypes.Clear();
            ParentValues.Clear();
            TraverseRecursive(obj, includeIgnored);
        }

        void TraverseRecursive(object obj, bool includeIgnored)
        {
            if (obj == null)
            {
                return;
            }

            // Update runs before the object is pushed, so inside it ParentTypes and ParentValues
            // hold only the ancestors, and CurrentPaths already includes this object's own name or
            // index.
            Update(obj);

            ParentTypes.Add(obj.GetType());
            ParentValues.Add(obj);

            // Null list elements still get their index pushed, but the recursive call returns
            // without calling Update.
            if (obj is IList list)
            {
                for (var i = 0; i < list.Count; ++i)
                {
                    CurrentPaths.Add(i.ToString());
                    TraverseRecursive(list[i], includeIgnored);
                    CurrentPaths.Pop();
                }
            }
            else
            {
                var t = obj.GetType();
                if (IsSimpleType(t))
                {
                    // The object was pushed onto both parent lists above, so this early exit must
                    // remove it again to keep the two lists in step with the recursion depth.
                    ParentTypes.Pop();
                    ParentValues.Pop();
                    return;
                }

                var info = DisplayTypeInfo.GetCachedInfoForType(t);
                IEnumerable<FieldInfo> fields = info.NestedFields;
                // When includeIgnored is true, the walk uses AllFields instead of NestedFields.
                if (includeIgnored)
                {
                    fields = info.AllFields;
                }
                foreach (var nestedField in fields)
                {
                    var nestedObj = nestedField.GetValue(obj);
                    if (nestedObj != null)
                    {
                        CurrentPaths.Add(nestedField.Name);
                        TraverseRecursive(nestedObj, includeIgnored);
                        CurrentPaths.Pop();
                    }
                }
            }

            ParentTypes.Pop();
            ParentValues.Pop();
        }

        class SimpleCallbackTraverser : TraverseInfo
        {
            Action<object> _callback;

            public SimpleCallbackTraverser(Action<object> callback)
            {
                _callback = callback;
            }

            protected override void Update(object obj)
            {
                _callback?.Invoke(obj);
            }
        }

        /// <summary>
        /// Each call creates a new traverser, so separate calls share no path state. A null
        /// callback is allowed, and the walk then has no effect.
        /// </summary>
        public static void SimpleTraverse(object rootObj, Action<object> callback, bool includeIgnored = false)
        {
            var simpleTraverser = new SimpleCallbackTraverser(callback);
            simpleTraverser.Traverse(rootObj, includeIgnored);
        }
    }
}
