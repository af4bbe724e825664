/*
 * Server-side filter holding a raw filter string and a summary text, both persisted in the Generic
 * slot of DataFiltersSelectionState. It has no facets of its own to build; whether it counts as
 * empty depends only on the filter string.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.Generic
{
    [DataFilterKey("GenericFilter")]
    public class GenericFilter : DataFilterValueFacetGroup<GenericFilter, object>, IQueryStringFilter
    {
        private string _summary;

        public GenericFilter() : base(null)
        {
            InitDefault();
        }

        public override bool IsServerFilter => true;

        /// <summary>
        /// A filter with a summary but a null or "" FilterString still counts as empty.
        /// </summary>
        public override bool IsEmpty => string.IsNullOrEmpty(FilterString);

        public override string Summary => _summary;

        public override string ShortSummary => Summary;

        public string FilterString { get; private set; }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.Generic;
        }

        /// <summary>
        /// Both values are copied straight from the stored state without checks, so a null stored
        /// FilterString makes the filter empty.
        /// </summary>
        protected override void LoadSelection(DataFiltersSelectionState filtersState)
        {
            var genericState = filtersState.Generic;

            _summary = genericState.Summary;

            FilterString = genericState.FilterString;
        }

        /// <summary>
        /// A fresh state object is created on each save and replaces whatever was in the Generic
        /// slot.
        /// </summary>
        protected override void TrueSaveSelectionState(DataFiltersSelectionState filtersState)
        {
            var genericState = new GenericFilterSelectionState
            {
                Summary = Summary,
                FilterString = FilterString
            };

            filtersState.Generic = genericState;
        }
    }
}
