/*
 * A modal listing the games in which a customer tag occurs, in two groupings: per filter and per
 * season. OnNavigatedTo sets the tag name and view mode and calls LoadData. LoadData first fetches
 * possession events for the tag and all its same-level tags. It then builds both groupings and
 * their captions. GamesGroups shows one of the two stored collections depending on ViewMode.
 * Picking a row runs OpenSingleGameViewCommand, which opens a single-game tags modal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Reactive = System.Reactive.Unit;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.Core.ViewModels;

[CacheableViewModel(
    IsCached = false,
    AllowDispose = true)]
public class GamesGroupsViewModel : ModalViewModelBase<bool>, INavigationTargetAsync<CustomerTagArgs>
{
    private readonly IAppModalsService _modalsService;
    private readonly ITeamsCache _teamsCache;
    private readonly ITagsCache _tagsCache;
    private readonly ICustomerTagFilteringService _customerTagFilteringService;
    private readonly IPossessionEventsProvider _possessionEventsProvider;
    private readonly IAuthenticationService _authenticationService;
    private readonly IMessageBoxService _messageBoxService;
    private string? _tagName;
    private GamesGroupsViewMode _viewMode;
    /// <summary>
    /// Both collections stay null until LoadData succeeds, so GamesGroups is null before loading or
    /// after a failed load.
    /// </summary>
    private IReadOnlyCollection<TagsPerGameGroupViewModel>? _perFilterData;
    private IReadOnlyCollection<TagsPerGameGroupViewModel>? _perSeasonData;
    private TagsPerGameGroupViewModel? _selectedGameGroup;
    /// <summary>
    /// The captions start as the plain words "Filter" and "Season" and gain a game count only after
    /// a successful load.
    /// </summary>
    private string _perFilterCaption;
    private string _perSeasonCaption;

    public GamesGroupsViewModel(IAppModalsService modalsService,
                                ITeamsCache teamsCache,
                                ITagsCache tagsCache,
                                ICustomerTagFilteringService customerTagFilteringService,
                                IPossessionEventsProviderFactory possessionEventsProviderFactory,
                                IAuthenticationService authenticationService,
                                IMessageBoxService messageBoxService) : base("Tags + Data / Games")
    {
        PerFilterCaption = "Filter";
        PerSeasonCaption = "Season";
        _modalsService = modalsService;
        _teamsCache = teamsCache;
        _tagsCache = tagsCache;
        _customerTagFilteringService = customerTagFilteringService;
        _possessionEventsProvider = possessionEventsProviderFactory.GetPossessionEventsProvider();
        _authenticationService = authenticationService;
        _messageBoxService = messageBoxService;

        // GamesGroups is computed from ViewMode, so its change has to be raised by hand whenever
        // ViewMode changes.
        this.WhenAnyValue(vm => vm.ViewMode)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(GamesGroups)));

        OpenSingleGameViewCommand = ReactiveCommand.CreateFromTask<TagsPerGameGroupViewModel>(OpenSingleGameView);
    }

    public ICommand OpenSingleGameViewCommand { get; }

    /// <summary>
    /// Any ViewMode other than the two named cases yields null.
    /// </summary>
    public IReadOnlyCollection<TagsPerGameGroupViewModel>? GamesGroups => ViewMode switch
    {
        GamesGroupsViewMode.PerFilter => _perFilterData,
        GamesGroupsViewMode.PerSeason => _perSeasonData,
        _ => null
    };

    public TagsPerGameGroupViewModel? SelectedGameGroup
    {
        get => _selectedGameGroup;

        set
        {
            this.RaiseAndSetIfChanged(ref _selectedGameGroup, value);

            if (value is not null)
            {
                // Selection acts as a click: when the command can run, it runs and the selection
                // is reset to null so the same row can be picked again.
                if (OpenSingleGameViewCommand.CanExecute(value))
                {
                    OpenSingleGameViewCommand.Execute(value);
                    SelectedGameGroup = null;
                }
            }
        }
    }

    public string? TagName
    {
        get => _tagName;
        private set => this.RaiseAndSetIfChanged(ref _tagName, value);
    }

    public GamesGroupsViewMode ViewMode
    {
        get => _viewMode;
        set => this.RaiseAndSetIfChanged(ref _viewMode, value);
    }

    public string PerFilterCaption
    {
        get => _perFilterCaption;
        private set => this.RaiseAndSetIfChanged(ref _perFilterCaption, value);
    }

    public string PerSeasonCaption
    {
        get => _perSeasonCaption;
        private set => this.RaiseAndSetIfChanged(ref _perSeasonCaption, value);
    }

    public async Task OnNavigatedTo(CustomerTagArgs args)
    {
        TagName = args.CustomerTag.Model.Text;
        ViewMode = args.ViewMode;

        await LoadData(args.CustomerTag);

        // The data fields are assigned directly without notification, so the view learns of the
        // new groups only from this call.
        this.RaisePropertyChanged(nameof(GamesGroups));
    }

    private async Task LoadData(ICustomerTagViewModel customerTag)
    {
        // Collects the possession IDs of all same-level tags, so one fetch covers every tag that
        // the groupings below may use.
        uint[] possessionIds = customerTag.Model.AllSameLevelTags.Select(tag => tag.PossessionId)
                                                                .ToArray();
        // Busy state lasts until the method returns, including when an exception is caught below.
        using var _ = MakeBusy("Loading data...");

        try
        {
            // Events are fetched before either grouping is built, since the per-filter grouping
            // filters these events.
            await _possessionEventsProvider.FetchEvents(possessionIds);
            _perFilterData = await GetPerFilterData(customerTag);
            _perSeasonData = await GetPerSeasonData(customerTag);

            PerFilterCaption = PrepareCaption("Filter", _perFilterData);
            PerSeasonCaption = PrepareCaption("Season", _perSeasonData);
        }
        catch (HttpRequestException ex)
        {
            await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load data.");
        }
        catch (TimeoutException ex)
        {
            await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load data. Connection times out.");
        }
    }

    private async Task<IReadOnlyCollection<TagsPerGameGroupViewModel>> GetPerFilterData(ICustomerTagViewModel customerTag)
    {
        // The per-filter grouping keeps the tags that match the filtered possession events; the
        // per-season grouping below needs no events.
        IReadOnlyCollection<PossessionEvent> filteredEvents = await _possessionEventsProvider.GetFilteredEvents(customerTag);
        IReadOnlyCollection<CustomerTag> tagsToGroup = _customerTagFilteringService.GetTagsPerFilter(customerTag, filteredEvents);

        await EnsureTeamsCached(tagsToGroup);

        return await GetGamesGroups(tagsToGroup);
    }

    private async Task<IReadOnlyCollection<TagsPerGameGroupViewModel>> GetPerSeasonData(ICustomerTagViewModel customerTag)
    {
        IReadOnlyCollection<CustomerTag> tagsToGroup = _customerTagFilteringService.GetTagsPerSeason(customerTag);

        await EnsureTeamsCached(tagsToGroup);

        return await GetGamesGroups(tagsToGroup);
    }

    private async Task EnsureTeamsCached(IEnumerable<CustomerTag> tags)
    {
        // Gathers the distinct LeagueId values of the tags, each wrapped as an EntityId with
        // second part 0, and caches them in one call.
        EntityId[] teamIds = tags.Select(tag => tag.LeagueId)
                                  .Distinct()
                                  .Select(id => new EntityId(id, 0))
                                  .ToArray();

        await _teamsCache.EnsureTeamsCached(teamIds);
    }

    private async Task<IReadOnlyCollection<TagsPerGameGroupViewModel>> GetGamesGroups(IEnumerable<CustomerTag> tags)
    {
        // Loads all customer tags for the current user's team; they supply each game's overall tag
        // count, separate from the grouped tags.
        IReadOnlyCollection<CustomerTag> customerTags = await _tagsCache.GetCustomerTags(GetType(),
                                                                                            _authenticationService.CurrentUser
                                                                                                                  .TeamId);

        IEnumerable<Task<TagsPerGameGroupViewModel>> groupsTasks =
            tags.GroupBy(tag => new { tag.GameId })
                .Select(async group =>
                   {
                       CustomerTag entry = group.First();
                       Task<Team> homeTeamTask = _teamsCache.GetTeam(new EntityId(entry.HomeTeamId, 0));
                       Task<Team> awayTeamTask = _teamsCache.GetTeam(new EntityId(entry.AwayTeamId, 0));

                       // The home and away team lookups run together rather than one after the
                       // other.
                       await Task.WhenAll(homeTeamTask, awayTeamTask);

                       return new TagsPerGameGroupViewModel(entry.GameId,
                                                            homeTeamTask.Result,
                                                            awayTeamTask.Result,
                                                            entry.GameDate,
                                                            @group.Count(),
                                                            GetGameAllTagsCount(customerTags, (string)entry.GameId));
                   })
                .ToArray();

        await Task.WhenAll(groupsTasks);

        return groupsTasks.Select(task => task.Result).ToArray();
    }

    /// <summary>
    /// Compares GameId.Id of each cached tag with the entry's GameId cast to string.
    /// </summary>
    private int GetGameAllTagsCount(IReadOnlyCollection<CustomerTag> customerTags, string gameId) => customerTags.Count(tag => tag.GameId.Id == gameId);

    /// <summary>
    /// Singular only for a count of one: "Filter" with 1 game gives "Filter (1 game)", while
    /// "Season" with 3 or 0 gives "Season (3 games)" or "Season (0 games)".
    /// </summary>
    private string PrepareCaption(string mainPart, IReadOnlyCollection<TagsPerGameGroupViewModel> games)
    {
        string gamesPart = games.Count == 1 ? "game" : "games";

        return $"{mainPart} ({games.Count} {gamesPart})";
    }

    private async Task OpenSingleGameView(TagsPerGameGroupViewModel gameGroup)
    {
        var args = new GameArgs(gameGroup.GameId, gameGroup.HomeTeam, gameGroup.AwayTeam);

        await _modalsService.OpenSingleGameTags(args);
    }
}
