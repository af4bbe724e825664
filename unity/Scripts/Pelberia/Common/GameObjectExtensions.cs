using System.Text;
using UnityEngine;

namespace Pelberia.Common
{
    public static class GameObjectExtensions
    {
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
