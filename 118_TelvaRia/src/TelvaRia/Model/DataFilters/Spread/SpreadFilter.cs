/*
 * Filters shots by point spread using a single range facet that spans -80 to 80 by default. The
 * constructor installs the predicate, creates that one facet and caches it as SingleFacet.
 * IsEmpty, cloning, saving and loading each read or write only that facet.
 */
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Spread
{
    [DataFilterKey("SpreadFilter")]
    public class SpreadFilter : RangeFilterBase<SpreadFilter, SpreadDefinition>
    {
        public const int MaximumSpread = 80;

        public const int MinimumSpread = -80;

        public SpreadFilter()
        {
            // A shot with no spread counts as out of range. With a range of -10 to 10 and a spread
            // of -5, the comparison gives true, so a non-excluded facet returns false, while a
            // shot with a missing spread returns true.
            Init((s, pd) => (s.iSpread.HasValue &&
                s.iSpread.Value >= pd.SelectionStart &&
                s.iSpread.Value <= pd.SelectionEnd) == pd.IsExcluded);

            var spreadDefinition = new SpreadDefinition
            {
                IsExcluded = false,
                Min = MinimumSpread,
                SelectionStart = MinimumSpread,
                SelectionEnd = MaximumSpread,
                Max = MaximumSpread
            };

            CreateFacets(new[] { spreadDefinition });

            // Must follow CreateFacets, which supplies the only facet read here at index 0.
            this.SingleFacet = (ISelectableModel<SpreadDefinition>)this.AllFacets[0];
        }

        public override string Name => "Spread";

        public  ISelectableModel<SpreadDefinition> SingleFacet { get; }

        public override bool IsEmpty => !SingleFacet.IsSelected;

        public override bool IsServerFilter => false;

        public override string Summary => ShortSummary;

        public override string ShortSummary => GetShortSummary();

        /// <summary>
        /// Copies each definition field, including Min and Max, plus the selection flag onto a
        /// freshly constructed filter, which has its own facet model.
        /// </summary>
        public override SpreadFilter CloneFilter()
        {
            var filter = new SpreadFilter
            {
                IsAvailable = this.IsAvailable,
            };

            var newDef = filter.SingleFacet.Model;
            var oldDef = this.SingleFacet.Model;

            newDef.SelectionStart = oldDef.SelectionStart;
            newDef.SelectionEnd = oldDef.SelectionEnd;
            newDef.Min = oldDef.Min;
            newDef.Max = oldDef.Max;
            newDef.IsExcluded = oldDef.IsExcluded;

            filter.SingleFacet.IsSelected = this.SingleFacet.IsSelected;

            return filter;
        }

        public override IFilterFacetGroupState<HeatMapShot> GetState() => new SpreadState(this);

        protected override void LoadSelection(DataFiltersSelectionState state)
        {
            // state.Spread is used without a null check. Min and Max are not restored, so they
            // stay at the constructor's -80 and 80. Loading always marks the facet selected.
            SpreadFilterSelectionState selection = state.Spread;

            this.SingleFacet.Model.SelectionStart = selection.SelectionStart;
            this.SingleFacet.Model.SelectionEnd = selection.SelectionEnd;
            this.SingleFacet.Model.IsExcluded = selection.IsExcluded;

            this.SingleFacet.IsSelected = true;
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState state)
        {
            SpreadFilterSelectionState selection =
                            new SpreadFilterSelectionState
                            {
                                SelectionStart = this.SingleFacet.Model.SelectionStart,
                                SelectionEnd = this.SingleFacet.Model.SelectionEnd,
                                IsExcluded = this.SingleFacet.Model.IsExcluded
                            };
            state.Spread = selection;
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState) => filtersState.Spread;

        public override void Clear()
        {
            // Reset runs first and IsAllSelected is cleared after it, so Clear ends with that flag
            // off whatever Reset left.
            this.Reset();
            this.IsAllSelected = false;
        }

        private string GetShortSummary()
        {
            var allSpreadStrings = this.RangeFacets
                .Where(p => p.IsSelected)
                .Select(p => $"{p.Model}");

            // Joins the text of each selected facet's model with commas, giving an empty string
            // when nothing is selected.
            return string.Join(", ", allSpreadStrings) ?? "";
        }
    }
}
