using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// Icons by name, set up in the editor; the open procedure editor makes its dictionary the
    /// active one, from which the JSON editor's entries take the icons their types name.
    /// </summary>
    [CreateAssetMenu(menuName = "Pelberia/Sprite Dictionary")]
    public class SpriteDictionary : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string Name;
            public Sprite Sprite;
        }

        public static SpriteDictionary Active;

        [SerializeField] private List<Entry> _entries = new List<Entry>();

        private Dictionary<string, Sprite> _byName;

        public bool TryGetSprite(string name, out Sprite sprite)
        {
            sprite = null;
            if (string.IsNullOrEmpty(name))
                return false;
            if (_byName == null)
            {
                _byName = new Dictionary<string, Sprite>();
                foreach (var entry in _entries)
                    if (!string.IsNullOrEmpty(entry.Name))
                        _byName[entry.Name] = entry.Sprite;
            }
            return _byName.TryGetValue(name, out sprite) && sprite != null;
        }
    }
}
