using System.Collections.Generic;
using System.Linq;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// The tags the user works with, kept in named collections (those picked, those offered, a
    /// temporary filter). A tag is in one collection at a time.
    /// </summary>
    public class TagCollectionManager
    {
        private readonly Dictionary<string, List<string>> _collections = new Dictionary<string, List<string>>();

        private List<string> Collection(string name)
        {
            if (!_collections.TryGetValue(name, out var tags))
            {
                _collections[name] = tags = new List<string>();
            }
            return tags;
        }

        /// <summary>The tags content must carry to be listed: those picked.</summary>
        public List<string> IncludedTags => Collection(TagCollection.Selected).ToList();

        public TagContainer AddTag(string tag, string collection)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                return null;
            }
            foreach (var other in _collections.Values)
            {
                other.Remove(tag);
            }
            Collection(collection).Add(tag);
            return new TagContainer { Tag = tag, Collection = collection };
        }

        public bool ContainsTag(string tag) => _collections.Values.Any(tags => tags.Contains(tag));

        public void MoveAllTags(string from, string to)
        {
            var moving = Collection(from).ToList();
            Collection(from).Clear();
            Collection(to).AddRange(moving.Where(tag => !Collection(to).Contains(tag)));
        }

        /// <summary>Nothing picked any more: the picked tags go back to those offered.</summary>
        public void ResetSelection()
        {
            MoveAllTags(TagCollection.Selected, TagCollection.List);
            Collection(TagCollection.TEMP_FILTER_TAGS).Clear();
        }
    }
}
