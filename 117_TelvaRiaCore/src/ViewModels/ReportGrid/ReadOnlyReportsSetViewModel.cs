/*
 * Report grid view model that reports itself as read-only and checks the active filters against
 * its report key. Construction forwards all settings to the base class and turns on additional
 * stats when any selected tag asks for them. The Create factory can also set lazy detail loading
 * and display-number visibility. Validation rejects two report keys while the team filter is set
 * to defense, leaving an explanatory Message; otherwise it clears Message and accepts.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.Common;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Threading;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// Report that is read only, no filter specified by user is allowed
    /// </summary>
    public class ReadOnlyReportsSetViewModel : ReportsSetViewModelBase
    {
        public ReadOnlyReportsSetViewModel(
            IReportsSetServicesFacade reportsSetServicesFacade,
            IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
            IAppliedFilterStateProvider appliedFilterStateProvider, 
            ITagReportsStateProvider tagReportsStateProvider,
            ITaggingViewModelFactory viewModelFactory,
            IPerformanceCounterFactory performanceCounterFactory,
            IMessageBoxService messageBoxService,
            string key,
            string name,
            IReadOnlyCollection<TagPlaceholder> selectedTags,
            IDispatcher dispatcher = null,
            bool isOfflineFilterAvailable = false,
            bool isComparisonAvailable = true,
            bool isSortingEnabled = true,
            string defaultSortingColumn = null)
            : base(reportsSetServicesFacade,
                   dataCollectionViewBuilderFactory,
                   appliedFilterStateProvider, 
                   tagReportsStateProvider,
                   viewModelFactory,
                   performanceCounterFactory,
                   messageBoxService,
                   key,
                   name,
                   selectedTags,
                   dispatcher,
                   isOfflineFilterAvailable,
                   isComparisonAvailable,
                   isSortingEnabled,
                   defaultSortingColumn)
        {
            // False for an empty tag collection, because Any finds no tag.
            IsAdditionalStatsVisible = selectedTags.Any(t => t.WithAdditionalStats);
        }

        public static ReadOnlyReportsSetViewModel Create(
            IReportsSetServicesFacade reportsSetServicesFacade,
            IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
            IAppliedFilterStateProvider appliedFilterStateProvider,
            ITagReportsStateProvider tagReportsStateProvider,
            ITaggingViewModelFactory viewModelFactory,
            IPerformanceCounterFactory performanceCounterFactory,
            IMessageBoxService messageBoxService,
            string key,
            string name,
            IReadOnlyCollection<TagPlaceholder> selectedTags,
            IDispatcher dispatcher = null,
            bool isOfflineFilterAvailable = false,
            bool isComparisonAvailable = true,
            bool isSortingEnabled = true,
            string defaultSortingColumn = null,
            bool isDetailsLoadLazy = false,
            bool isDisplayNumberVisible = false)
        {
            // The object initializer runs after the whole constructor chain, so these two values
            // override whatever that chain set.
            return new ReadOnlyReportsSetViewModel(
                    reportsSetServicesFacade,
                    dataCollectionViewBuilderFactory,
                    appliedFilterStateProvider,
                    tagReportsStateProvider,
                    viewModelFactory,
                    performanceCounterFactory,
                    messageBoxService,
                    key,
                    name,
                    selectedTags,
                    dispatcher,
                    isOfflineFilterAvailable,
                    isComparisonAvailable,
                    isSortingEnabled,
                    defaultSortingColumn)
            {
                IsDetailsLoadLazy = isDetailsLoadLazy,
                IsDisplayNumberVisible = isDisplayNumberVisible
            };
        }

        /// <summary>
        /// Stays true for this type and for any subclass that does not override it again.
        /// </summary>
        public override bool IsReadOnly => true;

        /// <summary>
        /// The returned value and Message agree on the outcome: a rejection always sets a text, and
        /// an acceptance always resets it to null.
        /// </summary>
        public override bool ValidateFiltersSetup(ICompositeFilter compositeFilter)
        {
            base.ValidateFiltersSetup(compositeFilter);

            // Only a defensive team filter can lead to a rejection; offensive filters fall
            // straight through to acceptance.
            if (IsDefensiveSelected(compositeFilter))
            {
                // Keys other than the two cases below leave the switch without returning and are
                // accepted even when defense is selected.
                switch (Key)
                {
                    case "PlayTypesExtended":
                        Message = "Play Types Extended is not available when " +
                                  "Defense is selected.\n" +
                                  "Please select Offense in the Team Filter or change the report view selection in the Dropdown.";
                        return false;

                    case "CumulativeBoxScore":
                        Message = "Cumulative Box Score is not available when " +
                                  "Defense is selected.\n" +
                                  "Please select Offense in the Team Filter or change the report view selection in the Dropdown.";
                        return false;
                }
            }

            Message = null;
            return true;
        }

        /// <summary>
        /// Reads the Defensive flag of the composite filter's team filter child.
        /// </summary>
        private bool IsDefensiveSelected(ICompositeFilter compositeFilter)
        {
            TeamFilter teamFilter = compositeFilter.GetChildFilter<TeamFilter>();
            return teamFilter.Defensive;
        }
    }
}
