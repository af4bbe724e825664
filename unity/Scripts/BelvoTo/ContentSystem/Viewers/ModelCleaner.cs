using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// Keeps loaded models tidy: part names usable in reference paths, and the copies made of a
    /// model (for thumbnails and the photo booth) destroyed with it.
    /// </summary>
    public class ModelCleaner : MonoBehaviour
    {
        public enum CleanupMode
        {
            /// <summary>Copies go when the model goes.</summary>
            Regular,
            /// <summary>The photo booth's model: it and its copies go when the booth is cleared.</summary>
            PhotoBooth,
        }

        private static readonly Dictionary<GameObject, List<GameObject>> Copies = new Dictionary<GameObject, List<GameObject>>();

        public CleanupMode Mode { get; private set; } = CleanupMode.Regular;

        public ModelCleaner SetCleanMode(CleanupMode mode)
        {
            Mode = mode;
            return this;
        }

        /// <summary>A name usable as a step of a reference path: no slashes, no surrounding spaces.</summary>
        public static string GetCleanName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            var clean = new StringBuilder(name.Length);
            foreach (var c in name.Trim())
            {
                clean.Append(c == '/' || c == '\\' || char.IsControl(c) ? '_' : c);
            }
            return clean.ToString();
        }

        public static void CleanNameRecursively(Transform root)
        {
            root.name = GetCleanName(root.name);
            foreach (Transform child in root)
            {
                CleanNameRecursively(child);
            }
        }

        /// <summary>A copy of the model that is destroyed with it.</summary>
        public static GameObject RegisteredInstantiate(GameObject original, Transform parent = null, bool worldPositionStays = false)
        {
            var copy = parent != null ? Instantiate(original, parent, worldPositionStays) : Instantiate(original);
            if (!Copies.TryGetValue(original, out var copies))
            {
                Copies[original] = copies = new List<GameObject>();
            }
            copies.Add(copy);
            return copy;
        }

        private void OnDestroy()
        {
            if (Copies.TryGetValue(gameObject, out var copies))
            {
                Copies.Remove(gameObject);
                foreach (var copy in copies.Where(copy => copy != null))
                {
                    Destroy(copy);
                }
            }
        }
    }
}
