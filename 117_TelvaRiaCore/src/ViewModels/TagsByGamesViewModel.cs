/*
 * Sets up the "Tags + Data" modal over all the games of the current filter, on top of the shared
 * base, and adds two commands that take a customer tag and open its games groups, one per filter
 * and one per season. Both commands go through OpenGamesGroups, which wraps the tag and the view
 * mode in a CustomerTagArgs for the injected modals service. If that property was never injected,
 * the command finishes without doing anything.
 */
using System.Windows.Input;
using LightInject;
using ReactiveUI;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// Tags + Data over all the games of the current filter.
/// </summary>
[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class TagsByGamesViewModel : TagsByGamesViewModelBase
{
    /// <summary>
    /// The header text is fixed here, and the other dependencies are handed straight to the base,
    /// which builds the tag selection from them.
    /// </summary>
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
        // CreateFromTask makes an async command whose parameter is the tag the view passes in; the
        // two commands differ only in the GamesGroupsViewMode they send.
        OpenGamesPerFilterCommand = ReactiveCommand.CreateFromTask<ICustomerTagViewModel>(tag => OpenGamesGroups(tag, GamesGroupsViewMode.PerFilter));
        OpenGamesPerSeasonCommand = ReactiveCommand.CreateFromTask<ICustomerTagViewModel>(tag => OpenGamesGroups(tag, GamesGroupsViewMode.PerSeason));
    }

    /// <summary>
    /// Filled by property injection after construction, so it can still be null when a command
    /// runs; OpenGamesGroups checks for that.
    /// </summary>
    [Inject] public IAppModalsService? ModalsService { get; set; }

    /// <summary>Opens the games a tag falls in among the filtered possessions (Tags + Data / Games).</summary>
    public ICommand OpenGamesPerFilterCommand { get; }

    /// <summary>Opens the games a tag falls in over the season.</summary>
    public ICommand OpenGamesPerSeasonCommand { get; }

    /// <summary>
    /// With no ModalsService, the ?. yields null and ?? turns it into a finished task, so the
    /// command completes without throwing.
    /// </summary>
    private Task OpenGamesGroups(ICustomerTagViewModel tag, GamesGroupsViewMode viewMode) =>
        ModalsService?.OpenGamesGroups(new CustomerTagArgs(tag, viewMode)) ?? Task.CompletedTask;
}
