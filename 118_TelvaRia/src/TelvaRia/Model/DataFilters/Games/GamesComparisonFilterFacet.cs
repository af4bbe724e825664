/*
 * Numbered facet for one game's stats that adds an IsSelectedInFilter flag; the flag raises
 * ReactiveUI change notifications only when its value actually changes.
 */
using ReactiveUI;
using TelvaRia.Model.Games;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Games
{
    public class GamesComparisonFilterFacet : NumberedFilterFacet<BasketballGameStats>
    {
        private bool _isSelectedInFilter;

        public GamesComparisonFilterFacet(IDataFilter parent, BasketballGameStats model, IValueFilterPredicate<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot, BasketballGameStats> predicate)
            : base(parent, model, predicate)
        {}

        public bool IsSelectedInFilter
        {
            get { return _isSelectedInFilter; }
            // RaiseAndSetIfChanged writes the field and notifies observers only when the new value
            // differs, so setting the same value twice raises nothing.
            set { this.RaiseAndSetIfChanged(ref _isSelectedInFilter, value); }
        }
    }
}
