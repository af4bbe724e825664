using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Filtering;

using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    /// <summary>
    /// View model for editing the previous-fielder portion of data filters.
    /// <para>
    /// Corresponds to the "PREV FIELDER" flyout in the Data Filters tab bar.
    /// Splits facets into three parts — <see cref="FirstPart"/>, <see cref="SecondPart"/>,
    /// and <see cref="ThirdPart"/> — for layout across three columns in the flyout panel.
    /// Subscribes to collection changes on the filter's facet group to automatically
    /// refresh derived properties when facets are added or removed.
    /// </para>
    /// </summary>
    public sealed class PreviousFielderDataFilterViewModel : DataFilterViewModelBase
    {
        public PreviousFielderDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
        {
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PreviousFielder;

        /// <summary>
        /// The first third of previous-fielder facets, displayed in the left column.
        /// Takes the first 4 facets from the combined previous-fielder filter.
        /// </summary>
        public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> FirstPart { get => Model?.PreviousFielderFilter?.AllFacets.Take(4); }

        /// <summary>
        /// The second third of previous-fielder facets, displayed in the middle column.
        /// Skips the first 4 facets and takes the next 4.
        /// </summary>
        public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> SecondPart { get => Model?.PreviousFielderFilter?.AllFacets.Skip(4).Take(4); }

        /// <summary>
        /// The final third of previous-fielder facets, displayed in the right column.
        /// Skips the first 8 facets and displays the remainder.
        /// </summary>
        public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> ThirdPart { get => Model?.PreviousFielderFilter?.AllFacets.Skip(8); }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            // Raised once right away, so the columns show the new model's facets even if its facet
            // collection never changes.
            RaiseChanged();

            // Subscribe to collection changes so the three-part partitioning stays in sync
            // when facets are dynamically added/removed from the filter.
            Model?.PreviousFielderFilter?.AllFacets?
            .Changed
            .Subscribe(v => 
            {
                RaiseChanged();
            })
            .DisposeWithModel(this);
        }

        /// <summary>
        /// Raises a batched <see cref="ReactiveObject.PropertyChanged"/> notification
        /// covering all three column properties at once.
        /// </summary>
        private void RaiseChanged()
        {
            // With 10 facets, the columns hold facets 0 to 3, 4 to 7 and 8 to 9. With 3 facets,
            // the second and third columns are empty.
            this.RaisePropertiesChanged(nameof(FirstPart), nameof(SecondPart), nameof(ThirdPart));
        }
    }
}
