/*
 * Creates a sorting restorer for a list proxy. It reads and writes the sort descriptions in the
 * user's grid sort options through the supplied get and set delegates. A write updates the current
 * options, then saves the grid sort options asynchronously. Each time user configuration raises
 * Loaded, sorting is restored on the main thread. That subscription is added as a child
 * disposable, so it ends with the restorer.
 */
using Pelberia.Controls;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using System.Reactive.Linq;
using Pelberia.Client;

namespace Pelberia.Editor.ViewModel;

public static class ListProxySortingExtensions
{
    public static ListProxySortingRestorer ConfigureListProxySortingRestorer(
        this ListProxy proxy,
        IUserConfigurationService userConfigurationService,
        Func<GridSortOptions, IList<SortDescription>> get,
        Action<GridSortOptions, IList<SortDescription>> set,
        ISchedulerProvider schedulerProvider)
    {
        var sortingRestorer = new ListProxySortingRestorer(
            proxy,
            () =>
            {
                return get(userConfigurationService.Options.Current.GridSortOptions);
            },
            async (sorting) =>
            {
                // The options are updated before the save so the saved grid sort options include
                // the new sorting.
                userConfigurationService.Options.Current.Update(gridSortOptions =>
                {
                    set(gridSortOptions, sorting);
                });

                await userConfigurationService.SaveGridSortOptions().ConfigureAwait(false);
            },
            schedulerProvider);

        sortingRestorer.AddChildDisposable(
            Observable.FromEventPattern(h => userConfigurationService.Loaded += h, h => userConfigurationService.Loaded -= h)
                .ObserveOnMainThread(schedulerProvider)
                .Subscribe(_ =>
                {
                    sortingRestorer.RestoreSorting();
                }));

        return sortingRestorer;
    }
}
