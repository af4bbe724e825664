using System.Collections.Generic;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// Collects the serialized predicates of a pivot collection: one expression per field, in the
    /// order they were added.
    /// </summary>
    public class CollectionFragmentBuilder
    {
        private readonly List<KeyValuePair<string, string>> _fragments = new List<KeyValuePair<string, string>>();

        public IReadOnlyList<KeyValuePair<string, string>> Fragments => _fragments;

        public void AddFragmentExpression(string fieldName, string expression)
        {
            _fragments.Add(new KeyValuePair<string, string>(fieldName, expression));
        }
    }
}
