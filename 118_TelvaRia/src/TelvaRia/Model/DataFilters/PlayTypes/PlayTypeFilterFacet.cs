/*
 * A selectable play-type facet for heat-map shots that adds an IsEnabled flag. A ReactiveUI
 * subscription clears IsSelected whenever IsEnabled becomes false, so a disabled facet cannot stay
 * selected.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using ReactiveUI;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    public class PlayTypeFilterFacet
        : ValueFilterFacet<HeatMapShot, DisplayFiltrationPlayType>
    {
        private bool _isEnabled;

        public PlayTypeFilterFacet( IPlayTypeFilter parent, DisplayFiltrationPlayType model,
            IValueFilterPredicate<HeatMapShot, DisplayFiltrationPlayType> predicate )
            : base( parent, model, predicate, false )
        {
            // WhenAnyValue also emits the current value, and _isEnabled starts false, so
            // IsSelected is already cleared during construction.
            this.WhenAnyValue( facet => facet.IsEnabled ).Where( value => value == false ).Subscribe(
                _ => IsSelected = false );
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { this.RaiseAndSetIfChanged( ref _isEnabled, value ); }
        }
    }
}
