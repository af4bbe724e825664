using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Tags;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// Tags + Data over all the games of the current filter.
/// </summary>
[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class TagsByGamesViewModel : TagsByGamesViewModelBase
{
    public TagsByGamesViewModel(
        ITagsViewModelFactory tagsViewModelFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IPossessionEventsProviderFactory possessionEventsProviderFactory,
        ITagsStateProvider tagsStateProvider,
        ICustomerTagVisitorFactory customerTagVisitorFactory,
        IMessageBoxService messageBoxService)
        : base("Tags + Data",
            tagsViewModelFactory,
            tagReportsStateProvider,
            possessionEventsProviderFactory,
            tagsStateProvider,
            customerTagVisitorFactory,
            messageBoxService)
    {
    }
}
