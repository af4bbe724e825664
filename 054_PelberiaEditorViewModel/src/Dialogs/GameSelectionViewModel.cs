/*
 * Drives a dialog in which the user narrows league, season and team, picks one of that team's
 * games, and may also pick a game from the opponent's schedule. Selections chain through
 * WhenAnyValue subscriptions. A league change loads teams and seasons concurrently and then the
 * team's games. A selected team game resolves the opponent and loads that opponent's games for the
 * same season. Each SourceList feeds a sorted, UI-bound read-only view, and list counts drive the
 * Has…Available flags. Version counters drop game loads that a newer request has overtaken, and
 * Accept is enabled only while some game is picked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using LanvaLix.Sport;
using System.Reactive.Disposables;
using System.Diagnostics;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class GameSelectionViewModel : DialogViewModel
{
    private Serilog.ILogger _logger;
    /// <summary>
    /// Created on first use and tagged with the runtime type, so a derived dialog logs under its
    /// own type.
    /// </summary>
    private Serilog.ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());

    private readonly IDataProvider _dataProvider;
    
    /// <summary>
    /// Views bound by the UI; each is filled only by its Connect* pipeline from the matching
    /// SourceList below.
    /// </summary>
    private readonly ReadOnlyObservableCollection<Team> _teamsDataSource;
    private readonly ReadOnlyObservableCollection<League> _leaguesDataSource;
    private readonly ReadOnlyObservableCollection<GameInfo> _teamGamesDataSource;
    private readonly ReadOnlyObservableCollection<GameInfo> _opponentTeamGamesDataSource;
    private readonly ReadOnlyObservableCollection<Season> _seasonsDataSource;
    
    private Team? _selectedTeam;
    private Team? _opponentTeam;
    private League? _selectedLeague;
    private GameInfo? _selectedTeamGame;
    private GameInfo? _selectedOpponentTeamGame;
    private const string OpponentTeamTextNone = "Opponent Team schedule";
    private const string GameSelectionNone = "No Game Selected";
    private Season? _selectedSeason;
    /// <summary>
    /// Incremented at the start of each team-games load; a load whose captured value no longer
    /// matches when its fetch returns is discarded, so a slow earlier request cannot overwrite a
    /// newer one.
    /// </summary>
    private int _teamGamesLoadVersion;
    /// <summary>
    /// Same versioning as the team-games counter, applied to the opponent-schedule load.
    /// </summary>
    private int _opponentGamesLoadVersion;
    private readonly ObservableAsPropertyHelper<bool> _hasLeaguesAvailable;
    private readonly ObservableAsPropertyHelper<bool> _hasSeasonsAvailable;
    private readonly ObservableAsPropertyHelper<bool> _hasTeamsAvailable;
    private readonly ObservableAsPropertyHelper<bool> _hasGamesAvailable;
    private readonly ObservableAsPropertyHelper<bool> _opponentHasGamesAvailable;
    private IUserContext UserContext { get; }
    public ReadOnlyObservableCollection<Team> TeamsDataSource => _teamsDataSource;
    public ReadOnlyObservableCollection<League> LeaguesDataSource => _leaguesDataSource;
    public ReadOnlyObservableCollection<GameInfo> TeamGamesDataSource => _teamGamesDataSource;
    public ReadOnlyObservableCollection<GameInfo> OpponentTeamGamesDataSource => _opponentTeamGamesDataSource;
    public ReadOnlyObservableCollection<Season> SeasonsDataSource => _seasonsDataSource;

    public Team? SelectedTeam
    {
        get => _selectedTeam;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedTeam, value);
    }
    
    public Team? OpponentTeam
    {
        get => _opponentTeam;
        set => this.RaiseOnUIAndSetIfChanged(ref _opponentTeam, value);
    }   
    
    public League? SelectedLeague
    {
        get => _selectedLeague;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedLeague, value);
    }

    public GameInfo? SelectedTeamGame
    {
        get => _selectedTeamGame;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedTeamGame, value);
    }

    public GameInfo? SelectedOpponentTeamGame
    {
        get => _selectedOpponentTeamGame;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedOpponentTeamGame, value);
    }

    private string _selectedOpponentTeamText = OpponentTeamTextNone;
    public string SelectedOpponentTeamText
    {
        get => _selectedOpponentTeamText;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedOpponentTeamText, value);
    }

    private string _selectedGameText = GameSelectionNone;

    
    public string SelectedGameText
    {
        get => _selectedGameText;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedGameText, value);
    }

    public Season? SelectedSeason
    {
        get => _selectedSeason;
        set => this.RaiseOnUIAndSetIfChanged(ref _selectedSeason, value);
    }

    public bool HasLeaguesAvailable => _hasLeaguesAvailable.Value;
    public bool HasSeasonsAvailable => _hasSeasonsAvailable.Value;
    public bool HasTeamsAvailable => _hasTeamsAvailable.Value;
    public bool HasGamesAvailable => _hasGamesAvailable.Value;
    public bool OpponentHasGamesAvailable => _opponentHasGamesAvailable.Value;

    /// <summary>
    /// The opponent's game takes precedence: with team game A and opponent game B both selected
    /// this yields B; with only A selected it yields A.
    /// </summary>
    public Game? PickedGame => SelectedOpponentTeamGame?.Game ?? SelectedTeamGame?.Game;
    /// <summary>
    /// The parameter is the focus flag passed by the view and is unboxed as bool by the handler, so
    /// it must be a boxed bool.
    /// </summary>
    public ReactiveCommand<object, Unit> OpponentTeamGameSelectedCommand { get; private set; } = null!;

    public override string Title { get; set; } = "Select Game";
    

    /// <summary>
    /// Mutable stores written by the loaders; the UI reads the sorted DataSource views instead.
    /// </summary>
    public SourceList<Team> Teams { get; } = new();
    public SourceList<League> Leagues { get; } = new();
    
    public SourceList<GameInfo> TeamGames { get; } = new();

    public SourceList<GameInfo> OpponentTeamGames { get; } = new();
    public SourceList<Season> Seasons { get; } = new();

    /// <summary>
    /// Raised after an opponent load with the game the view should bring into view; the argument
    /// may be null when the list is empty.
    /// </summary>
    public event Action<GameInfo?>? OpponentTeamGamesScrollIntoView;
    public event Action<GameInfo?>? TeamGamesScrollIntoView;

    public GameSelectionViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        IUserContext userContext, IDataProvider dataProvider)
    : base(infrastructureBroker, appBroker)
    {
        _dataProvider = dataProvider;
        UserContext = userContext;
        // The pipelines are built before the subscriptions below, so the views are wired before
        // any load fills the lists.
        _leaguesDataSource = ConnectLeagues();
        _seasonsDataSource = ConnectSeasons();
        _teamsDataSource = ConnectTeams();
        _teamGamesDataSource = ConnectTeamGames();
        _opponentTeamGamesDataSource = ConnectOpponentTeamGames();
        
        

        OpponentTeamGameSelectedCommand = ReactiveCommand.Create<object>(OpponentTeamGameSelectedAsync).DisposeWith(Disposables);

        // Each flag mirrors its list's count: 3 items gives true, a clear to 0 gives false.
        _hasLeaguesAvailable = this.WhenAnyObservable(vm => vm.Leagues.CountChanged)
            .Select(count => count > 0)
            .ToProperty(this, vm => vm.HasLeaguesAvailable, scheduler: null);
        
        _hasSeasonsAvailable = this.WhenAnyObservable(vm => vm.Seasons.CountChanged)
            .Select(count => count > 0)
            .ToProperty(this, vm => vm.HasSeasonsAvailable, scheduler: null);
        
        _hasTeamsAvailable = this.WhenAnyObservable(vm => vm.Teams.CountChanged)
            .Select(count => count > 0)
            .ToProperty(this, vm => vm.HasTeamsAvailable, scheduler: null);
        
        _hasGamesAvailable = this.WhenAnyObservable(vm => vm.TeamGames.CountChanged)
            .Select(count => count > 0)
            .ToProperty(this, vm => vm.HasGamesAvailable, scheduler: null);
        
        _opponentHasGamesAvailable = this.WhenAnyObservable(vm => vm.OpponentTeamGames.CountChanged)
            .Select(count => count > 0)
            .ToProperty(this, vm => vm.OpponentHasGamesAvailable, scheduler: null);

        // Teams and seasons load concurrently, and each may set SelectedTeam or SelectedSeason,
        // which triggers its own reload. The explicit reload afterwards carries the newest version
        // number, so its result is the one kept.
        this.WhenAnyValue(vm => vm.SelectedLeague)
            .ObserveOnUI()
            .Subscribe(async league =>
                {
                    await Task.WhenAll([
                            GetTeamsAsync(league),
                            GetSeasonsAsync(league)
                        ]
                    );
                    await ReloadTeamGames();
                }
            );

        this.WhenAnyValue(vm => vm.SelectedSeason)
            .ObserveOnUI()
            .Subscribe(async _ =>
                {
                    await ReloadTeamGames();
                }
            );

        this.WhenAnyValue(vm => vm.SelectedTeam)
            .ObserveOnUI()
            .Subscribe(async _ =>
                {
                    await ReloadTeamGames();
                }
            );

        // Resolves the opponent from the chosen game: if the selected team is the away side the
        // opponent is the home side, otherwise the away side. The lookup uses Teams by Id, so a
        // team outside the loaded league gives null. SelectedGameText is left unchanged when the
        // game is cleared.
        this.WhenAnyValue(vm => vm.SelectedTeamGame)
            .ObserveOnUI()
            .Subscribe(async gi =>
                {
                    var primaryTeam = SelectedTeam;

                    if (gi != null && primaryTeam != null)
                    {
                        OpponentTeam = gi.Game.AwayTeam.Id == primaryTeam.Id
                            ? Teams.Items.FirstOrDefault(t => t.Id == gi.Game.HomeTeam.Id)
                            : Teams.Items.FirstOrDefault(t => t.Id == gi.Game.AwayTeam.Id);
                        
                        var txt = FormatGameSelected(gi.Game, primaryTeam);

                        SelectedGameText = txt;

                    }
                    else
                    {
                        OpponentTeam = null;
                    }

                }
            );
        
        // Reloads the opponent schedule. It needs a season and a selected team game; otherwise
        // only the header text is reset.
        this.WhenAnyValue(vm => vm.OpponentTeam)
            .ObserveOnUI()
            .Subscribe(async oppTeam =>
                {
                    var loadVersion = ++_opponentGamesLoadVersion;
                    OpponentTeamGames.Clear();
                    var selectedSeason = SelectedSeason;
                    var selectedTeamGame = SelectedTeamGame;

                    if (oppTeam != null && selectedSeason != null && selectedTeamGame != null)
                    {
                        // The season and team game were captured before the await, so later
                        // changes to them do not affect this load.
                        var games = await GetGamesAsync(oppTeam, selectedSeason);
                        if (loadVersion != _opponentGamesLoadVersion)
                        {
                            return;
                        }
                        // Scroll target: the first opponent game after the selected game. With a
                        // selected game on the 10th and opponent games on the 5th, 12th and 20th,
                        // the target is the 12th; if none is later, it is the last game.
                        var game = games.FirstOrDefault(g => g.Game.Date > selectedTeamGame.Game.Date) ??
                                      games.LastOrDefault();
                        OpponentTeamGames.AddRange(games);
                        SelectedOpponentTeamText = oppTeam.Name + " Schedule";
                        OpponentTeamGamesScrollIntoView?.Invoke(game);
                    }
                    else
                    {
                        SelectedOpponentTeamText = OpponentTeamTextNone;
                    }
                }
            );
        // Not marshalled to the UI thread. It runs on the thread that changed SelectedTeam, and
        // also once on subscription, clearing both game lists and resetting both texts.
        this.WhenAnyValue(vm => vm.SelectedTeam)
            .Subscribe(team =>
                {
                    TeamGames.Clear();
                    OpponentTeamGames.Clear();
                    SelectedGameText = GameSelectionNone;
                    SelectedOpponentTeamText = OpponentTeamTextNone;
                }
            );

        // Re-evaluates CanAccept whenever either game selection changes, since PickedGame depends
        // on both.
        this.WhenAnyValue(vm => vm.SelectedTeamGame, vm => vm.SelectedOpponentTeamGame)
            .Subscribe(_ => AcceptCommand.RaiseCanExecuteChanged());

        // Started without awaiting, so the constructor returns while leagues are still loading.
        Initialize();
    }

    /// <summary>
    /// Ignores the call when the flag is false. When it is true, the header describes the
    /// opponent's game from the opponent's point of view, because OpponentTeam is passed as the
    /// primary team.
    /// </summary>
    private void OpponentTeamGameSelectedAsync(object isFocused)
    {
        
        if  (!(bool)isFocused)
        {
            return;
        }
        
        SelectedGameText = FormatGameSelected(SelectedOpponentTeamGame?.Game, OpponentTeam);
        
    }

    /// <summary>
    /// rez stays false both when the provider throws (which is logged) and when it returns no
    /// leagues; both cases show the same message box.
    /// </summary>
    private async Task Initialize()
    {
        var rez = false;
        try
        {
            rez = await GetLeaguesAsync();
        }
        catch (Exception ex)
        {
            Logger.Information("Unable to load leagues - {Error}", ex.Demystify().ToString());
        }


        if (!rez)
        {
            await DialogService.MessageBoxAsync(Strings.PelberiaEditorErrorTitle,
                "Error loading leagues. Please try again later!");
        }
    }

    protected override bool CanAccept()
    {
        return PickedGame != null;
    }

    /// <summary>
    /// A null league returns false and leaves Seasons untouched. Otherwise Seasons is cleared
    /// before the fetch, so an empty result leaves the list empty while SelectedSeason keeps its
    /// previous value.
    /// </summary>
    private async Task<bool> GetSeasonsAsync(League? league)
    {
        if (league == null)
        {
            return false;
        }

        Seasons.Clear();

        var seasons = await _dataProvider.Common.GetSeasonsByLeague(league.Id)
            .DefaultsToEmptyIfNull().ToList();

        if (!seasons.Any())
        {
            return false;
        }

        // The highest Iid comes first and becomes the selection: Iids 7, 9 and 8 select 9.
        var seasonList = seasons.OrderByDescending(s => s.Iid).ToList();
        Seasons.AddRange(seasonList);

        if (Seasons.Count > 0)
        {
            SelectedSeason = Seasons.Items.First();
        }

        return true;

    }

    /// <summary>
    /// A null league returns false without clearing anything. Otherwise teams and team games are
    /// cleared before the fetch.
    /// </summary>
    private async Task<bool> GetTeamsAsync(League? league)
    {
        if (league == null)
        {
            return false;
        }

        // Captured before Teams is cleared so the same team can be reselected by Id in the new
        // league.
        var lastSelectedTeam = SelectedTeam;
        Teams.Clear();
        TeamGames.Clear();

        var teams = await _dataProvider.Common.GetTeamsByLeague(league.Id)
            .DefaultsToEmptyIfNull().ToList();

        if (!teams.Any())
        {
            return false;
        }

        Teams.AddRange(teams);

        if (lastSelectedTeam != null)
        {
            // Becomes null when the previously selected team is not part of the new league.
            SelectedTeam = Teams.Items.FirstOrDefault(t => t.Id == lastSelectedTeam.Id);
        }
        else
        {
            // With no earlier selection, the user's own team is preferred; this gives null if it
            // is not in this league.
            SelectedTeam = Teams.Items.FirstOrDefault(t => t.Id == UserContext.Current.TeamId);
        }

        return true;
    }

    /// <summary>
    /// Games are ordered by date. Score is always written home first, whatever side the team is on:
    /// HomeScore 3 and AwayScore 1 give "3 - 1".
    /// </summary>
    public async Task<List<GameInfo>> GetGamesAsync(Team team, Season season)
    {
        var games = await _dataProvider.Common.GetGamesByTeamAndSeason(team.Id, season.Id, null, null)
            .DefaultsToEmptyIfNull().ToList();
        return games.OrderBy(g => g.Date).Select(g => new GameInfo
        {
            Game = g,
            Date = g.Date,
            GameName = FormatGameName(team.Id, g),
            Score = $"{g.HomeScore} - {g.AwayScore}"
        }).ToList();
    }

    /// <summary>
    /// Chooses the league to select, in order of priority: the league already selected, then the
    /// league of the user's team when a team id is set, then the fixed Iid 5 for basketball. If
    /// none of these matches a loaded league, the first league in provider order is used, not the
    /// first in the name-sorted view.
    /// </summary>
    private async Task<bool> GetLeaguesAsync()
    {
        Leagues.Clear();

        var sport = UserContext.Current.DefaultSport; 
        var selectedTeamId = UserContext.Current.TeamId;
        var leagues = await _dataProvider.Common.GetLeaguesByUserSport(sport.Id)
            .DefaultsToEmptyIfNull().ToList();

        if (!leagues.Any())
        {
            return false;
        }

        Leagues.AddRange(leagues);

        uint? toSelectLeagueId = sport.IsBasketball()
            ? 5
            : null;

        if (!string.IsNullOrEmpty(selectedTeamId))
        {
            var selectedTeam = await _dataProvider.Common.GetTeam(selectedTeamId);
            // Replaces the basketball default. For example, a team in league Iid 12 makes 12 the
            // candidate unless a league is already selected.
            toSelectLeagueId = selectedTeam.League.Iid;
        }

        var selectedLeague = Leagues.Items.FirstOrDefault();

        uint? toSelectLeagueId2 = SelectedLeague?.Iid ?? toSelectLeagueId;
        if (toSelectLeagueId2 != null)
        {
            selectedLeague = Leagues.Items.Where(league => league.Iid == toSelectLeagueId2).FirstOrDefault() ?? selectedLeague;
        }

        SelectedLeague = selectedLeague;

        return true;
    }

    /// <summary>
    /// Does nothing without both a team and a season, so the list keeps whatever the clearing
    /// subscriptions left in it.
    /// </summary>
    private async Task ReloadTeamGames()
    {
        var loadVersion = ++_teamGamesLoadVersion;
        var team = SelectedTeam;
        var season = SelectedSeason;
        if (team != null && season != null)
        {
            var teamGames = await GetGamesAsync(team, season);
            if (loadVersion != _teamGamesLoadVersion)
            {
                return;
            }
            LoadTeamGames(teamGames);
        }
    }

    /// <summary>
    /// Replaces the list in a single Edit, so the bound view receives one change set instead of a
    /// clear followed by an add.
    /// </summary>
    private void LoadTeamGames(List<GameInfo> games, string? selectedGameId = null)
    {
        TeamGames.Edit(l =>
        {
            l.Clear();
            l.AddRange(games);
        });
        if (selectedGameId != null)
        {
            SelectedTeamGame = games.FirstOrDefault(g => g.Game.Id == selectedGameId);
        }

        // An existing selection is kept. Otherwise the earliest game dated on or after today's UTC
        // date is chosen; if every game is in the past, the selection stays null.
        if (SelectedTeamGame == null && games.Count > 0)
        {
            var startGame = games.OrderBy(g => g.Date)
                .FirstOrDefault(g => g.Date >= DateTime.UtcNow.Date);
            SelectedTeamGame = startGame;
        }

        // Raised even when nothing is selected, with a null argument.
        TeamGamesScrollIntoView?.Invoke(SelectedTeamGame);
    }


    /// <summary>
    /// Identity Transform, then Sort by FullName, then marshalling to the UI thread; Bind replaces
    /// the placeholder with the live sorted view. The subscription is disposed along with the view
    /// model.
    /// </summary>
    private ReadOnlyObservableCollection<Team> ConnectTeams()
    {
        ReadOnlyObservableCollection<Team> teams = new(new ObservableCollection<Team>());

        Teams
            .Connect()
            .Transform(team => team)
            .Sort(SortExpressionComparer<Team>.Ascending(t => t.FullName))
            .ObserveOnUI()
            .Bind(out teams)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        return teams;
    }

    /// <summary>
    /// Same pipeline as teams, sorted by Iid in descending order to match the order GetSeasonsAsync
    /// adds.
    /// </summary>
    private ReadOnlyObservableCollection<Season> ConnectSeasons()
    {
        ReadOnlyObservableCollection<Season> seasons = new(new ObservableCollection<Season>());

        Seasons
            .Connect()
            .Transform(s => s)
            .Sort(SortExpressionComparer<Season>.Descending(s => s.Iid))
            .ObserveOnUI()
            .Bind(out seasons)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);


        return seasons;
    }


    /// <summary>
    /// Same pipeline, sorted by Name; this sort affects only the view, not Leagues.Items.
    /// </summary>
    private ReadOnlyObservableCollection<League> ConnectLeagues()
    {
        ReadOnlyObservableCollection<League> leagues = new(new ObservableCollection<League>());

        Leagues
            .Connect()
            .Transform(s => s)
            .Sort(SortExpressionComparer<League>.Ascending(t => t.Name))
            .ObserveOnUI()
            .Bind(out leagues)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        return leagues;
    }



    /// <summary>
    /// Same pipeline, ordered by game date ascending.
    /// </summary>
    private ReadOnlyObservableCollection<GameInfo> ConnectTeamGames()
    {
        ReadOnlyObservableCollection<GameInfo> teamGames = new(new ObservableCollection<GameInfo>());

        TeamGames
            .Connect()
            .Transform(s => s)
            .Sort(SortExpressionComparer<GameInfo>.Ascending(t => t.Date))
            .ObserveOnUI()
            .Bind(out teamGames)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        return teamGames;
    }

    /// <summary>
    /// Same pipeline for the opponent schedule, ordered by game date ascending.
    /// </summary>
    private ReadOnlyObservableCollection<GameInfo> ConnectOpponentTeamGames()
    {
        ReadOnlyObservableCollection<GameInfo> oppTeamGames = new(new ObservableCollection<GameInfo>());

        OpponentTeamGames
            .Connect()
            .Transform(s => s)
            .Sort(SortExpressionComparer<GameInfo>.Ascending(t => t.Date))
            .ObserveOnUI()
            .Bind(out oppTeamGames)
            .DisposeMany()
            .Subscribe()
            .DisposeWith(Disposables);

        return oppTeamGames;
    }

    /// <summary>
    /// The leading spaces belong to the display text. A home game reads "VS" plus the away team,
    /// and an away game reads "@" plus the home team.
    /// </summary>
    private static string FormatGameName(string teamId, Game g)
    {
        return teamId == g.HomeTeam.Id
            ? $"   VS  {g.AwayTeam.Name}"
            : $"   @  {g.HomeTeam.Name}";
    }

    /// <summary>
    /// Returns an empty string when either argument is null.
    /// </summary>
    private static string FormatGameSelected(Game? game, Team? primaryTeam)
    {
        if (game == null || primaryTeam == null)
        {
            return "";
        }

        // If the primary team is not in the game at all, the home team is taken as the opponent
        // and the "@" form follows.
        var oppTeam = primaryTeam.Id == game.HomeTeam.Id ? game.AwayTeam : game.HomeTeam;
        // The opponent being the away side means the primary team is at home: "Game Selected - A
        // VS B" plus the short date; otherwise "A @ B".
        return oppTeam.Id == game.AwayTeam.Id
            ? $"Game Selected - {primaryTeam.Name} VS {oppTeam.Name} {game.Date.ToString("d")}"
            : $"Game Selected - {primaryTeam.Name} @ {oppTeam.Name} {game.Date.ToString("d")}";
    }
}
