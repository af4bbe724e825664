/*
 * Tags and data view for a single game; its attribute marks it as not cached and allowed to be
 * disposed. Navigating with GameArgs sets the header to the home and away team names, then limits
 * customer tags to that game's id. After that, the shared navigation logic of the base class runs.
 */
using System.Threading.Tasks;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class SingleGameTagsViewModel : TagsByGamesViewModelBase, INavigationTargetAsync<GameArgs>
{
    public SingleGameTagsViewModel(
        ITagsViewModelFactory tagsViewModelFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IPossessionEventsProviderFactory possessionEventsProviderFactory,
        ITagsStateProvider tagsStateProvider,
        ICustomerTagVisitorFactory customerTagVisitorFactory,
        IMessageBoxService messageBoxService)
        : base(
            "Tags + Data for single game",
            tagsViewModelFactory,
            tagReportsStateProvider,
            possessionEventsProviderFactory,
            tagsStateProvider,
            customerTagVisitorFactory,
            messageBoxService)
    {}

    public async Task OnNavigatedTo(GameArgs gameArgs)
    {
        // For example, home "A" and away "B" give "Tags + Data for A - B".
        Header = $"Tags + Data for {gameArgs.HomeTeam.FullName} - {gameArgs.AwayTeam.FullName}";
        // Both the header and the tag filter are set before the base navigation runs.
        CustomerTags.ExternalFilter = tag => tag.GameId == gameArgs.GameId;
        await OnNavigatedTo();
    }
}
