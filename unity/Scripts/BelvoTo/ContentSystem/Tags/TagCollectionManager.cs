using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// The tags the user works with, kept in named collections (those picked, those offered, a
    /// temporary filter). A tag is in one collection at a time; listeners hear each change.
    /// </summary>
    public class TagCollectionManager
    {
        private readonly List<TagContainer> _tags = new List<TagContainer>();

        public event Action TagsChanged;

        /// <summary>The tags of a collection, in the order they came.</summary>
        public List<TagContainer> GetTags(string collection) => _tags.Where(t => t.Collection == collection).ToList();

        /// <summary>The tags content must carry to be listed: those picked.</summary>
        public List<string> IncludedTags => GetTags(TagCollection.Selected).Select(t => t.Tag).ToList();

        /// <summary>Puts the tag in the collection (moving it from another); a blank tag is none.</summary>
        public TagContainer AddTag(string tag, string collection)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                return null;
            }
            var container = _tags.FirstOrDefault(t => t.Tag == tag);
            if (container == null)
            {
                _tags.Add(container = new TagContainer(this, tag, collection));
            }
            else
            {
                container.Collection = collection;
            }
            TagsChanged?.Invoke();
            return container;
        }

        public bool ContainsTag(string tag) => _tags.Any(t => t.Tag == tag);

        public void MoveAllTags(string from, string to)
        {
            foreach (var tag in _tags.Where(t => t.Collection == from))
            {
                tag.Collection = to;
            }
            TagsChanged?.Invoke();
        }

        /// <summary>Nothing picked any more: the picked tags go back to those offered, the temporary filter goes.</summary>
        public void ResetSelection()
        {
            foreach (var tag in _tags.Where(t => t.Collection == TagCollection.Selected))
            {
                tag.Collection = TagCollection.List;
            }
            _tags.RemoveAll(t => t.Collection == TagCollection.TEMP_FILTER_TAGS);
            TagsChanged?.Invoke();
        }
    }
}
