/*
 * Wraps a display label, a fixed set of filtration play types and a parent-to-child play type map
 * for presentation. A unique id is built from the set once, in the constructor. Callers look up a
 * child play type through the map with ContainsParent and GetPlayType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    public class DisplayFiltrationPlayType : ReactiveObject
    {
        private Dictionary<FiltrationPlayType, FiltrationPlayType> _parentChildMap;

        public DisplayFiltrationPlayType(string label, Dictionary<FiltrationPlayType, FiltrationPlayType> parentChildMap, IReadOnlyCollection<FiltrationPlayType> filtrationPlayTypes)
        {
            // Empty labels are rejected as well as null ones.
            if (string.IsNullOrEmpty(label)) throw new ArgumentNullException("label");

            Label = label;
            _parentChildMap = parentChildMap;

            FiltrationPlayTypes = filtrationPlayTypes ?? throw new ArgumentNullException("filtrationPlayTypes");

            // Built after FiltrationPlayTypes is assigned, because BuildUniqueId reads it.
            UniqueId = BuildUniqueId();
        }

        public string Label { get; }

        public IReadOnlyCollection<FiltrationPlayType> FiltrationPlayTypes { get; }

        public string UniqueId { get; }

        public bool ContainsParent(FiltrationPlayType parent)
        {
            return _parentChildMap.ContainsKey(parent);
        }

        public FiltrationPlayType GetPlayType(FiltrationPlayType parent)
        {
            // Throws KeyNotFoundException for an absent parent, so check with ContainsParent
            // first.
            return _parentChildMap[parent];
        }

        public override string ToString() => Label;

        private string BuildUniqueId()
        {
            // Play types are cast to their integer values and sorted, so the id does not depend on
            // collection order; values 5, 2 and 9 give "2,5,9".
            var ids = from pt in FiltrationPlayTypes.Cast<int>()
                orderby pt
                select pt;

            return string.Join(",", ids);
        }
    }
}
