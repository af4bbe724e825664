using System.Collections.Generic;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;


namespace TelvaRia.Core.Services;

/// <summary>
/// Represents a service that provides means to save and restore the state of the application.
/// </summary>
public interface IAppStatePersistanceService
{
    /// <summary>
    /// Saves filters of the application
    /// </summary>
    void SaveFilters(DataFiltersSelectionState filtersState,
        IReadOnlyCollection<IFilterViewModel<IDataFilter>> sourceViewModels,
        ICompositeFilter compositeFilter);

    /// <summary>
    /// Loads filters of the application
    /// </summary>
    /// <param name="dataFiltersLoadTarget">ViewModels representing filters that need to be loaded from passed state</param>
    /// <param name="filtersState">State of all filters in the application</param>
    /// <returns>Result of the operation</returns>
    Task<OperationResult> LoadFilters(IReadOnlyCollection<IFilterViewModel<IDataFilter>> dataFiltersLoadTarget,
        DataFiltersSelectionState filtersState);

    /// <summary>
    /// Saves tags of the application
    /// </summary>
    void SaveTags(ApplicationState appState, IReadOnlyCollection<TagPlaceholder> tagPlaceholders);

    /// <summary>
    /// Loads tags of the application
    /// </summary>
    /// <param name="tagsStateList">List of tag placeholders states representing app tags</param>
    Task<OperationResult<List<TagPlaceholder>>> LoadTags(List<TagPlaceholderState> tagsStateList);
}
