using ReactiveUI;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed partial class InningsFilter
    {
        public sealed partial class IndividualInningsFilter
        {
            /// <summary>
            /// One facet a inning, numbered from <paramref name="firstInning"/> on, <paramref name="count"/>
            /// of them; an event matches the facet of the inning it is in.
            /// </summary>
            internal IndividualInningsFilter(DataFilter dataFilter, int firstInning, int count)
            {
                ArgumentNullException.ThrowIfNull(dataFilter);
                _dataFilter = dataFilter;
                Init(atBatEvent => atBatEvent.AtBat.InningHalf.Inning.DisplayIndex);
                Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<int>)f).Model, f => f.IsSelected);
                base.CreateFacets(Enumerable.Range(firstInning, count), false);
            }
        }
    }
}
