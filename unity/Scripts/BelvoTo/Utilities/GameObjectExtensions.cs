using System;
using System.Text;
using UnityEngine;

namespace BelvoTo.Utilities
{
    public static class GameObjectExtensions
    {
        /// <summary>The object's T, added if it has none and enabled if it was disabled.</summary>
        public static T EnsureNonDisabledComponent<T>(this GameObject gameObject) where T : Behaviour
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            component.enabled = true;
            return component;
        }

        /// <summary>
        /// Visits every transform under root, parents before children, with its id (the sibling indices from root,
        /// e.g. "0/2"), its parent's id (null under root), the parent, the node and the node's renderer (or null).
        /// </summary>
        public static void RunThroughRendererHierarchy(this Transform root, Action<string, string, Transform, Transform, Renderer> visit)
        {
            Visit(root, null, visit);
        }

        private static void Visit(Transform parent, string parentId, Action<string, string, Transform, Transform, Renderer> visit)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform node = parent.GetChild(i);
                string id = parentId == null ? i.ToString() : parentId + "/" + i;
                visit(id, parentId, parent, node, node.GetComponent<Renderer>());
                Visit(node, id, visit);
            }
        }
    }

    public static class VectorExtensions
    {
        /// <summary>The vector on the floor plane: x and z kept, y zero.</summary>
        public static Vector3 XZ(this Vector3 vector) => new Vector3(vector.x, 0f, vector.z);

        public static Vector3 WithY(this Vector3 vector, float y) => new Vector3(vector.x, y, vector.z);

        /// <summary>The object and everything under it, one indented name a line, with each one's components, for the log.</summary>
        public static string ToStringHierarchy(this GameObject gameObject)
        {
            if (gameObject == null)
                return "null";
            var builder = new StringBuilder();
            Append(builder, gameObject.transform, 0);
            return builder.ToString();
        }

        private static void Append(StringBuilder builder, Transform transform, int depth)
        {
            builder.Append(' ', depth * 2).Append(transform.name);
            if (!transform.gameObject.activeSelf)
                builder.Append(" (inactive)");
            foreach (var component in transform.GetComponents<Component>())
            {
                if (component != null && !(component is Transform))
                    builder.Append(" [").Append(component.GetType().Name).Append(']');
            }
            builder.AppendLine();
            foreach (Transform child in transform)
                Append(builder, child, depth + 1);
        }
    }
}
