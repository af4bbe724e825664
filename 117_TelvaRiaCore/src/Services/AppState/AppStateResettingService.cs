/*
 * Returns the application to its starting state. Reset sends the reset-all-filters signal, then
 * the reset-all-tags signal, and then applies ClearCache to the injected caches through DoNow.
 */
using Pelberia;
using System.Collections.Generic;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services.AppState
{
    public class AppStateResettingService : IAppStateResettingService
    {
        private readonly ITagsStateProvider _tagsStateProvider;
        private readonly IAppliedFilterStateProvider _appliedFiltersStateProvider;
        private readonly IEnumerable<ICache> _cacheToReset;

        public AppStateResettingService(ITagsStateProvider tagsStateProvider,
            IAppliedFilterStateProvider appliedFiltersStateProvider, IEnumerable<ICache> cacheToReset)
        {
            _tagsStateProvider = tagsStateProvider;
            _appliedFiltersStateProvider = appliedFiltersStateProvider;
            _cacheToReset = cacheToReset;
        }

        public void Reset()
        {
            // Filters are reset before tags, and caches are cleared last, after both signals have
            // been sent.
            _appliedFiltersStateProvider.ResetAllFilters.Send();
            _tagsStateProvider.ResetAllTags.Send();

            _cacheToReset.DoNow(c => c.ClearCache());
        }
    }
}
