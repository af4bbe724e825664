/*
 * A play-type filter made of several sub-filters, of which one is selected at a time, plus an
 * overall switch that stands for OverallPlayType alone. ReactiveUI subscriptions raise IsEmpty
 * again when the overall flag, the selected sub-filter, or any sub-filter's IsEmpty changes, and
 * raise OverallName when the overall type changes. The selection is saved with the sub-filter's
 * registration key, both overall flags and the unique ids of its selected items, and restored by
 * matching that key.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    /// <summary>
    /// TFilter is the concrete subclass itself; the new() constraint lets CloneFilter create one
    /// and then overwrite its sub-filters and flags.
    /// </summary>
    [DataFilterConverterOverride( typeof (IPlayTypeGroupFilter) )]
    public class PlayTypeWithSubGroupsFilter<TFilter>
        : DataFilterValueFacetGroup<TFilter, HeatMapShot>, IPlayTypeGroupFilter
        where TFilter : DataFilterValueFacetGroup<TFilter, HeatMapShot>, IPlayTypeGroupFilter, new()
    {
        private FiltrationPlayType _overallPlayType;
        private IPlayTypeFilter _selectedFilter;
        private bool _isOverallSelected;


        /// <summary>
        /// Change tracking is switched on so ItemChanged reports property changes made inside each
        /// sub-filter.
        /// </summary>
        protected ReactiveList<IPlayTypeFilter> _filters;

        public PlayTypeWithSubGroupsFilter( params IPlayTypeFilter[] filters )
            : base( null )
        {
            // Rejects a null array, any null entry, or an array that Helpers.Any finds empty, so
            // First() below has an element to take.
            if ( filters == null || !Helpers.Any( filters ) || filters.Any( f => f == null ) )
            {
                throw new ArgumentException( "Filters can't be empty", "filters" );
            }
            _filters = new ReactiveList<IPlayTypeFilter> { ChangeTrackingEnabled = true };

            this.WhenAnyValue( f => f.IsOverallSelected, f => f.SelectedFilter ).Subscribe(
                _ =>
                {
                    // needs to update parent for some reason 
                    // (if not updated then not updating if all sub filters are empty)
                    this.RaisePropertyChanged( "IsEmpty" );
                } );


            this.WhenAnyValue( f => f.OverallPlayType).Subscribe(
                _ =>
                {
                    this.RaisePropertyChanged( "OverallName" );
                } );

            // Only a sub-filter's IsEmpty changes are forwarded; other property changes are
            // ignored here.
            _filters.ItemChanged.Where(args => args.PropertyName == "IsEmpty").Subscribe( _ =>  this.RaisePropertyChanged( "IsEmpty" ) );

            // The subscriptions are set up before the sub-filters are added and the first one is
            // selected, so these initial changes already raise IsEmpty.
            _filters.AddRange( filters );
            SelectedFilter = _filters.First();
        }

        public IReadOnlyCollection<IPlayTypeFilter> Filters
        {
            get { return _filters; }
        }

        public IPlayTypeFilter SelectedFilter
        {
            get { return _selectedFilter; }
            set { this.RaiseAndSetIfChanged( ref _selectedFilter, value ); }
        }

        public bool IsOverallSelected
        {
            get { return _isOverallSelected; }
            set { this.RaiseAndSetIfChanged( ref _isOverallSelected, value ); }
        }

        public FiltrationPlayType OverallPlayType
        {
            get { return _overallPlayType; }
            private set
            {
                this.RaiseAndSetIfChanged( ref _overallPlayType, value );
            }
        }

        public string OverallName
        {
            get
            {
                return BuildOverallName(OverallPlayType);
            }
        }

        public override bool IsEmpty
        {
            get
            {
                // With the overall switch on, the filter is never empty; otherwise it follows the
                // selected sub-filter, and no sub-filter counts as empty.
                return !IsOverallSelected && ( SelectedFilter?.IsEmpty ?? true );
            }
        }

        public override bool IsServerFilter
        {
            get { return true; }
        }

        public override string Summary
        {
            get { return BuildSummary(); }
        }

        /// <summary>
        /// Setting the overall type also raises OverallName through the constructor's subscription.
        /// </summary>
        public void PopulateFilter( FiltrationPlayType overallPlayType )
        {
            OverallPlayType = overallPlayType;
        }

        /// <summary>
        /// The overall switch takes precedence: it returns only OverallPlayType and ignores any
        /// sub-filter selections.
        /// </summary>
        public IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes()
        {
            if ( IsOverallSelected )
            {
                return new[] {OverallPlayType};
            }

            return SelectedFilter == null ? Array.Empty< FiltrationPlayType >() : SelectedFilter.GetSelectedPlayTypes();
        }

        /// <summary>
        /// Copies the overall type, replaces the new instance's own sub-filters with clones, then
        /// copies the flags. The selected sub-filter is matched by runtime type because the clone
        /// holds copies, not the same instances; First throws if no copy has that type.
        /// </summary>
        public override TFilter CloneFilter()
        {
            var clone = new TFilter { IsAvailable = IsAvailable };
            clone.PopulateFilter(OverallPlayType);
            clone.SetFilters( Filters.Select( filter => filter.CloneFilter() ).ToArray() );
            clone.IsOverallSelected = IsOverallSelected;
            if ( SelectedFilter != null )
            {
                clone.SelectedFilter = clone.Filters.First( f => f.GetType() == SelectedFilter.GetType() );
            }
            return clone;
        }
        
        /// <summary>
        /// SelectedFilter is left unchanged, so callers such as CloneFilter set it again
        /// afterwards.
        /// </summary>
        public void SetFilters( IReadOnlyCollection<IPlayTypeFilter> playTypeFilters )
        {
            _filters.Clear();
            _filters.AddRange( playTypeFilters );
        }

        public override ISelectionState GetFilterSelectionState( DataFiltersSelectionState filtersState )
        {
            return filtersState.PlayTypesWithSubGroups;
        }

        /// <summary>
        /// If no sub-filter has the saved registration key, nothing is restored, not even the
        /// group's overall flag.
        /// </summary>
        protected override void LoadSelection( DataFiltersSelectionState source )
        {
            var playTypesWithSubGroupsState = source.PlayTypesWithSubGroups;
            var filter = Filters.FirstOrDefault(
                f => f.GetType().GetFilterRegistrationKey() == playTypesWithSubGroupsState.SelectedSubFilterKey );
            if ( filter == null )
            {
                return;
            }
            SelectedFilter = filter;
            // Both overall choices and the saved ids are applied, so the restored state matches
            // what was saved.
            IsOverallSelected = playTypesWithSubGroupsState.IsGroupOverallSelected;
            filter.IsOverallSelected = playTypesWithSubGroupsState.IsOverallSelected;
            filter.SelectFrom( playTypesWithSubGroupsState.UniqueIds, pt => pt.UniqueId );
        }

        protected override void TrueSaveSelectionState( DataFiltersSelectionState selectionState )
        {
            // With no selected sub-filter, nothing is written and the existing
            // PlayTypesWithSubGroups state stays as it was.
            if ( SelectedFilter == null)
            {
                return;
            }
            // Only the selected sub-filter's items are saved; selections in the other sub-filters
            // are lost.
            var selected = SelectedFilter.Selected.Select( st => st.UniqueId ).ToArray();
            var state = new PlayTypesWithSubGroupsFilterSelectionState
            {
                SelectedSubFilterKey = SelectedFilter.GetType().GetFilterRegistrationKey(),
                IsGroupOverallSelected = IsOverallSelected,
                IsOverallSelected = SelectedFilter.IsOverallSelected,
                UniqueIds = selected
            };
            selectionState.PlayTypesWithSubGroups = state;

        }

        /// <summary>
        /// Joins the names of the selected types, so two types named A and B give "A OR B"; the
        /// overall switch gives just the overall type's name, and no selection gives an empty
        /// string.
        /// </summary>
        private string BuildSummary()
        {
            var selectedPlayTypes = GetSelectedPlayTypes();
            return string.Join( " OR ", selectedPlayTypes.Select( playType => playType.GetName() ) );
        }

        /// <summary>
        /// A play type named N becomes "N (Overall)".
        /// </summary>
        private string BuildOverallName(FiltrationPlayType playType)
        {
            var playTypeName = playType.GetName();
            return $"{playTypeName} (Overall)";
        }
    }
}
