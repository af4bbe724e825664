/*
 * Stores search panel filter presets: streams change sets for one sport scope key, saves or
 * updates and removes presets asynchronously, and looks up a preset by id with a nullable result.
 */
using DynamicData;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ISearchPanelFilterPresetRepository
    {
        IObservable<IChangeSet<SearchPanelFilterPresetItem>> Connect(string sportScopeKey);
        Task SaveOrUpdateAsync(SearchPanelFilterPresetItem preset);
        Task RemoveAsync(Guid id);
        SearchPanelFilterPresetItem? GetPreset(Guid id);
    }
}
