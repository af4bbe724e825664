/*
 * Base for filter view models whose filter may need server data. On each navigation it decides
 * whether to load, awaits the subclass's LoadServerData, stamps the filter with a loaded token,
 * then initializes view data. Tokens on the model and the filter show whether loaded data is
 * stale, and a dirty flag set on each model change allows the first load.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public abstract class LoadableFacetDataFilterViewModelBase : DataFilterViewModelBase
{
    private bool _isDirty = true;

    protected LoadableFacetDataFilterViewModelBase(IDataFilterStateProvider stateProvider)
        : base(stateProvider)
    {
    }

    protected ILoadableDataFilter? LoadableDataFilter => Filter as ILoadableDataFilter;

    internal override void OnNavigated(DataFilterMenuItem menuItem)
    {
        base.OnNavigated(menuItem);

        InitAfterNavigated();
    }

    public bool IsModelTokenChanged => !IsModelDataLoaded || Model.IsTokenChanged(Model);

    public bool IsModelDataLoaded => Model.LoadedToken != null;

    public bool FilterTokenChanged => LoadableDataFilter?.IsTokenChanged(Model) == true;

    protected abstract Task LoadServerData();

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        _isDirty = true;
    }

    /// <summary>
    /// Loads only for a loadable filter whose own token changed, and only when the model token
    /// changed or an unloaded model has not yet been initialized.
    /// </summary>
    protected virtual bool ShouldLoadServerData()
    {
        if (LoadableDataFilter != null)
        {
            if (IsModelTokenChanged || (_isDirty && !IsModelDataLoaded))
            {
                if (LoadableDataFilter.IsTokenChanged(Model))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// If the load throws, the token stamp and the dirty reset after it are skipped.
    /// </summary>
    protected virtual async void InitAfterNavigated()
    {
        if (ShouldLoadServerData())
        {
            await LoadServerData();
            LoadableDataFilter!.LoadedToken = LoadableDataFilter.CreateLoadedToken(Model);
        }

        InitViewModelData();

        _isDirty = false;
    }

    protected virtual void InitViewModelData()
    {
        // Lazily refreshes state only for client-side filters whose model data is current.
        if (!IsModelTokenChanged && !Filter.IsServerFilter && Filter.ShouldLazyUpdateState())
        {
            UpdateFilterState();
        }
    }
}
