/*
 * List of tag strings that displays and sorts as its items joined by a separator.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Model
{
    public class TagList : List<string>, IComparable<TagList>, IComparable
    {
        private readonly string _separator;
        private readonly string _description;

        public TagList(string separator = ", ")
        {
            _separator = separator;
        }
        
        public TagList(IEnumerable<string> collection, string separator = ", "): base(collection)
        {
            _separator = separator;
            // The text is built once here, so ["a", "b"] gives "a, b"; later Add or Remove calls
            // leave ToString unchanged, and the parameterless constructor leaves it null.
            _description = string.Join(_separator, this);
        }

        public override string ToString()
        {
            return _description;
        }

        public int CompareTo(TagList other)
        {
            // Orders lists by their joined text under invariant culture rules, not element by
            // element.
            return string.Compare(ToString(), other.ToString(), StringComparison.InvariantCulture);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as TagList);
        }
    }
}
