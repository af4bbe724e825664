/*
 * Indexes the serialized flag sprites by sprite name when the object wakes, so a code such as "de"
 * returns the sprite of that name, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class LocalizedFlagLibrary : MonoBehaviour
    {
        private void Awake()
        {
            foreach (Sprite sprite in _localizedFlags)
            {
                // Dictionary.Add throws if two sprites share a name.
                _localizedFlagDictionary.Add(sprite.name, sprite);
            }
        }

        public Sprite TryGetFlag(string code)
        {
            if (code == null)
            {
                return null;
            }

            // Matching is case-sensitive; an unknown code leaves sprite null.
            _localizedFlagDictionary.TryGetValue(code, out Sprite sprite);
            return sprite;
        }

        [SerializeField]
        private List<Sprite> _localizedFlags = new List<Sprite>();

        private Dictionary<string, Sprite> _localizedFlagDictionary = new Dictionary<string, Sprite>();
    }
}
