/*
 * Saves and restores persisted application state for data filters and tag placeholders.
 * LoadFilters restores the filter whose model is named "Team" on its own first, then starts every
 * other filter's load at once and waits for them all. SaveFilters hands the same state and
 * composite filter to each non-empty filter view model. SaveTags and LoadTags use the tags state
 * service to turn each placeholder's report expression into state and back. Both load methods
 * record each failure with its name instead of throwing, and report the failures in one
 * OperationResult that carries an AggregateException.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;

namespace TelvaRia.Core.Services
{
    public class AppStatePersistanceService : IAppStatePersistanceService
    {
        private readonly ITagsViewModelFactory _tagsViewModelFactory;
        private readonly ITagsStateService _tagsStateService;

        public AppStatePersistanceService(ITagsViewModelFactory tagsViewModelFactory, ITagsStateService tagsStateService)
        {
            _tagsViewModelFactory = tagsViewModelFactory;
            _tagsStateService = tagsStateService;
        }

        /// <summary>
        /// Recreates state of filters by iterating throu all the view models and calling <see cref="IFilterViewModel{TDataFilter}.LoadFilterSelection"/>
        /// </summary>
        public async Task<OperationResult> LoadFilters(IReadOnlyCollection<IFilterViewModel<IDataFilter>> dataFiltersLoadTarget, DataFiltersSelectionState? filtersState)
        {
            var loadTasks = new List<Task>();
            var failedToRestoreFilters = new List<(string name, Exception ex)>();
            // FirstOrDefault gives only the first view model with this model name priority; null
            // when none match, and then every filter loads in the concurrent pass.
            var teamFilter = dataFiltersLoadTarget.FirstOrDefault(f => f.Model.Name == "Team");

            if (teamFilter is not null)
            {
                // Awaited alone, so the Team filter has finished loading before any other filter's
                // load begins.
                await LoadFilter(teamFilter);
            }

            // Reference comparison keeps the Team filter from loading twice; when teamFilter is
            // null, every non-null view model is loaded here.
            foreach (var filterViewModel in dataFiltersLoadTarget.Where(f => f != teamFilter))
            {
                var loadTask = LoadFilter(filterViewModel);
                loadTasks.Add(loadTask);
            }

            // LoadFilter catches every exception, so WhenAll waits for all loads and does not
            // fault because of a failed filter.
            await Task.WhenAll(loadTasks);

            if (failedToRestoreFilters.Any())
            {
                // For failed filters named Region and Status, the message is the heading line
                // followed by "- Region" and "- Status", each on its own line.
                var filters = string.Join(Environment.NewLine, failedToRestoreFilters.Select(item => "- " + item.name));
                var message = $"Failed to restore following filters:{Environment.NewLine}{filters}";
                return new OperationResult(message, new AggregateException(failedToRestoreFilters.Select(item => item.ex)));
            }
            else
            {
                return new OperationResult(true);
            }

            // Records the failure under the view model's Name, not its Model.Name, and swallows
            // the exception so the other loads still run.
            async Task LoadFilter(IFilterViewModel<IDataFilter> filterViewModel)
            {
                try
                {
                    await filterViewModel.LoadFilterSelection(filtersState);
                }
                catch (Exception e)
                {
                    failedToRestoreFilters.Add((filterViewModel.Name, e));
                }
            }
        }

        /// <inheritdoc />
        public void SaveFilters(DataFiltersSelectionState filtersState, IReadOnlyCollection<IFilterViewModel<IDataFilter>> sourceViewModels, ICompositeFilter compositeFilter)
        {
            // Filters whose model IsEmpty are skipped and write nothing into filtersState.
            sourceViewModels
                .Where(filterVm => !filterVm.Model.IsEmpty)
                .DoNow(filterVm => filterVm.SaveFilterSelection(filtersState, compositeFilter));
        }

        /// <inheritdoc />
        public void SaveTags(ApplicationState appState, IReadOnlyCollection<TagPlaceholder> tagPlaceholders)
        {
            // Entries keep the order of tagPlaceholders; an empty input yields an empty array.
            var tagStateList = new List<TagPlaceholderState>();

            foreach (var tag in tagPlaceholders)
            {
                var tagState = new TagPlaceholderState
                {
                    Name = tag.Name,
                    ReportExpression = _tagsStateService.GetState(tag.ReportExpression)
                };

                tagStateList.Add(tagState);
            }

            // Replaces any earlier TagsState wholesale rather than merging into it.
            appState.TagsState = tagStateList.ToArray();
        }

        /// <inheritdoc />
        public async Task<OperationResult<List<TagPlaceholder>>> LoadTags(List<TagPlaceholderState> tagsStateList)
        {
            var tags = new List<TagPlaceholder>();
            var failedToRestoreTags = new List<(string name, Exception ex)>();

            // Awaited one at a time, so restored tags keep input order, minus the failed ones.
            foreach (var tagState in tagsStateList)
            {
                var tag = await RestoreTag(tagState);
                if (tag is not null)
                {
                    tags.Add(tag);
                }
            }

            if (failedToRestoreTags.Any())
            {
                var reports = string.Join(Environment.NewLine, failedToRestoreTags.Select(item => "- " + item.name));
                var message = $"Failed to restore following reports:{Environment.NewLine}{reports}";
                // Partial success: the tags that were restored are still returned alongside the
                // message and the collected exceptions.
                return new OperationResult<List<TagPlaceholder>>(tags, message, new AggregateException(failedToRestoreTags.Select(r => r.ex)));
            }
            else
            {
                return new OperationResult<List<TagPlaceholder>>(tags);
            }

            async Task<TagPlaceholder?> RestoreTag(TagPlaceholderState tagState)
            {
                try
                {
                    // Any exception from restoring the expression is recorded under the state's
                    // Name, and null is returned so the caller skips that tag.
                    var tag = new TagPlaceholder { Name = tagState.Name, ReportExpression = await _tagsStateService.RestoreFromState(tagState.ReportExpression) };

                    return tag;
                }
                catch (Exception e)
                {
                    failedToRestoreTags.Add((tagState.Name, e));
                    return null;
                }
            }
        }
    }
}
