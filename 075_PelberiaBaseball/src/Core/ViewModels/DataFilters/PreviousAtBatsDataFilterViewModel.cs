using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Filtering;

using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    /// <summary>
    /// View model for editing the previous at-bats portion of data filters.
    /// <para>
    /// Corresponds to the "PREV AT-BATS" flyout in the Data Filters tab bar.
    /// Splits facets into <see cref="FirstPart"/> and <see cref="SecondPart"/> columns
    /// for layout in the flyout panel.
    /// </para>
    /// </summary>
    public sealed class PreviousAtBatsDataFilterViewModel : DataFilterViewModelBase
    {
        public PreviousAtBatsDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
        {}

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PreviousAtBats;

        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            // The column properties are computed from Filter on each read, so bindings must be
            // told to re-read them whenever the model is replaced.
            this.RaisePropertyChanged(nameof(FirstPart));
            this.RaisePropertyChanged(nameof(SecondPart));
        }

        /// <summary>
        /// The first half of previous-at-bat facets, displayed in the left column of the flyout.
        /// Split point is at index 2 of the combined previous-at-bats filter facets.
        /// </summary>
        public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> FirstPart { get => Filter.AllFacets.Take(2); }

        /// <summary>
        /// The second half of previous-at-bat facets, displayed in the right column of the flyout.
        /// Skips the first 2 facets and takes the next 2.
        /// </summary>
        public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> SecondPart { get => Filter.AllFacets.Skip(2).Take(2); }

        /// <inheritdoc />
        internal override void OnNavigated(DataFilterMenuItem menuItem)
        {
            // Refreshes the model state from its games filter before base navigation runs. When
            // Model is null, the refresh is skipped.
            Model?.UpdateState(Model?.GamesFilter);

            // Base navigation runs after the state refresh, so it works with the updated state.
            base.OnNavigated(menuItem);
        }
    }
}
