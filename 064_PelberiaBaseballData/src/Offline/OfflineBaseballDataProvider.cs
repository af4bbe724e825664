/*
 * Puts every baseball data kind behind one object that can run online against the server or
 * offline against per-user local stores, and tracks which of the two is in force. The constructor
 * wires each kind's provider to a web provider, a local provider, its permanent store and, for
 * editable kinds, a changes store for pending edits; all of them share one id factory and refer
 * back to this object as their context. Configure is the entry point after login or logout: it
 * sets Mode, builds the user profile and calls the OnLoggedIn or OnLoggedOut hooks. Mode changes
 * reach subscribers through ModeChanged. ConfirmRetry asks registered callbacks, in order, whether
 * to retry after an exception.
 */
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Humanizer;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Provider.Local;
using Pelberia.Baseball.Data.Provider.Web;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Client;
using Pelberia.Common;
using Pelberia.Data;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Logger;
using LanvaLix.Local;
using LanvaLix.Operations;
using LanvaLix.Sport;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Data.Offline;

[LogAbbr("OfflineDataProvider")]
public class OfflineBaseballDataProvider : IDisposable, IBaseballDataProvider, IOfflineDataProvider, IOfflineSupportDataProviderContext
{
    /// <summary>
    /// Shared with the local security and cameras providers. Configure and InitializeLocalDatabase
    /// set its Current, and the offline folder paths read the user name from it.
    /// </summary>
    protected readonly IUserContext _userContext;
    /// <summary>
    /// The last user passed to Configure; its user name decides whether a call counts as a user
    /// change.
    /// </summary>
    protected User? _currentUser;
    protected readonly ISynergyClient _webClient;
    protected readonly IOfflineConfiguration _configuration;
    protected readonly ITimeZonesProvider _timeZonesProvider;
    protected readonly IPermanentStoreFactory _permanentStoreFactory;
    /// <summary>
    /// A single id factory shared by every web provider, local provider and changes store built
    /// here.
    /// </summary>
    protected readonly ObjectIdFactory _idFactory;
    /// <summary>
    /// Released by Dispose(bool).
    /// </summary>
    protected readonly CompositeDisposable _disposables;
    protected readonly IChangesStoreFactory _changesStoreFactory;
    /// <summary>
    /// Its CreateChanges method is handed to every changes store built by Changes&lt;T&gt;.
    /// </summary>
    private readonly ILocalDatabaseFactory _localDatabaseFactory;
    /// <summary>
    /// Starts as Local. Being a BehaviorSubject, it replays the current mode to each new subscriber
    /// of ModeChanged.
    /// </summary>
    private readonly BehaviorSubject<OfflineDataMode> _offlineModeSubject;
    /// <summary>
    /// Consulted in registration order by ConfirmRetry. Entries are added by
    /// RegisterRetryQueryConfirmation and removed when the handle it returns is disposed.
    /// </summary>
    protected readonly List<Func<(Exception? ex, bool ping, CancellationToken cancellation), Task<bool?>>> _confirmRetryInterceptors;

    public static readonly JobType[] InternalLoggerJobTypes =
    [
        JobType.GameMapping,
        JobType.GameAnalysisComputing,
        JobType.PracticeSessionAnalysisComputing
    ];

    /// <summary>
    /// Each kind's provider goes over its web provider and its local store; the pending changes of a
    /// kind go to a changes store of its type on the changes database. The practice events have no
    /// provider over both sides and go to the server; the cameras are kept on the local side only,
    /// encrypted with the encryption service.
    /// </summary>
    public OfflineBaseballDataProvider(IUserContext userContext, ISynergyClient webClient, IOfflineConfiguration configuration,
        ITimeZonesProvider timeZonesProvider, IPermanentStoreFactory permanentStoreFactory, IChangesStoreFactory changesStoreFactory,
        ILocalDatabaseFactory localDatabaseFactory, global::Pelberia.Common.Security.IEncryptionService encryption)
    {
        _localDatabaseFactory = localDatabaseFactory;
        _userContext = userContext;
        _webClient = webClient;
        _configuration = configuration;
        _timeZonesProvider = timeZonesProvider;
        _permanentStoreFactory = permanentStoreFactory;
        _changesStoreFactory = changesStoreFactory;
        _idFactory = new ObjectIdFactory();
        _disposables = new CompositeDisposable();
        _offlineModeSubject = new BehaviorSubject<OfflineDataMode>(OfflineDataMode.Local);
        _confirmRetryInterceptors = [];

        // Sport and Metadata get the whole store factory rather than one store. Leagues, Seasons
        // and Competitions pass the same store instance to the local provider and to the combined
        // provider.
        Sport = new SportDataProvider(this, new WebSportDataProvider(webClient), new LocalSportDataProvider(permanentStoreFactory), permanentStoreFactory);
        var leagues = Store<League>();
        Leagues = new LeaguesDataProvider(this, new WebLeaguesDataProvider(webClient), new LocalLeaguesDataProvider(leagues), leagues);
        var seasons = Store<LanvaLix.Sport.Season>();
        Seasons = new SeasonsDataProvider(this, new WebSeasonsDataProvider(webClient), new LocalSeasonsDataProvider(seasons), seasons);
        var competitions = Store<Competition>();
        Competitions = new CompetitionsDataProvider(this, new WebCompetitionsDataProvider(webClient), new LocalCompetitionsDataProvider(competitions), competitions);
        Security = new SecurityDataProvider(this, new WebSecurityDataProvider(webClient), new LocalSecurityDataProvider(userContext, Store<LanvaLix.Security.User>()));
        Metadata = new MetadataDataProvider(this, new WebMetadataDataProvider(webClient), new LocalMetadataDataProvider(permanentStoreFactory), permanentStoreFactory);
        // Editor, Reports and SharedAssets have a web side only.
        Editor = new EditorDataProvider(this, new WebEditorDataProvider(webClient));
        Reports = new ReportsDataProvider(this, new WebReportsDataProvider(webClient));
        SharedAssets = new SharedAssetsDataProvider(this, new WebSharedAssetsDataProvider(webClient));
        // These local-only providers get Lazy stores, so each store is created on first use rather
        // than here.
        DataFiles = new LocalDataFileDataProvider(new Lazy<IPermanentStore<DataFile>>(Store<DataFile>));
        FileDownloads = new LocalFileDownloadDataProvider(new Lazy<IPermanentStore<FileDownloadEntry>>(Store<FileDownloadEntry>));
        OfflineState = new LocalOfflineStateDataProvider(new Lazy<IPermanentStore<OfflineStateEntry>>(Store<OfflineStateEntry>),
            new Lazy<IPermanentStore<AppOfflineStateEntry>>(Store<AppOfflineStateEntry>));

        var teams = Store<Team>();
        var teamsBySeason = Store<global::Pelberia.Data.Entities.TeamsBySeasonEntity>();
        var teamChanges = Changes<Team>();
        // Team reads need both the teams and the teams-by-season stores. The same store and
        // changes instances go to the local provider and to the combined one, so both work on the
        // same objects.
        Teams = new TeamsDataProvider(this, new WebTeamsDataProvider(webClient, _idFactory), new LocalTeamsDataProvider(teams, teamsBySeason, teamChanges, _idFactory), teams, teamsBySeason, teamChanges);
        // Players uses a search-capable store from CreateSearch instead of Store<T>.
        var players = permanentStoreFactory.CreateSearch<Player>();
        var playerChanges = Changes<Player>();
        // One historical player data store is shared by Players and PracticeSessionPlayers.
        var historicalPlayerData = Store<global::Pelberia.Data.Entities.HistoricalPlayerDataEntity>();
        Players = new PlayersDataProvider(this, new WebPlayersDataProvider(webClient, _idFactory), new LocalPlayersDataProvider(permanentStoreFactory, players, playerChanges, _idFactory), players, historicalPlayerData, playerChanges);
        var games = Store<Game>();
        var gameChanges = Changes<Game>();
        Games = new GamesDataProvider(this, new WebGamesDataProvider(webClient, _idFactory), new LocalGamesDataProvider(games, gameChanges, _idFactory, timeZonesProvider), games, gameChanges, timeZonesProvider);
        var assets = Store<LanvaLix.Assets.Asset>();
        // Asset edits use a dedicated changes store from the changes store factory instead of
        // Changes<T>.
        var assetChanges = changesStoreFactory.CreateAssetChangesStore();
        Assets = new AssetsDataProvider(this, new WebAssetsDataProvider(webClient, _idFactory), new LocalAssetsDataProvider(assets, assetChanges, _idFactory), assets, assetChanges);
        var sessions = Store<LanvaLix.Baseball.Practice.PracticeSession>();
        var sessionChanges = Changes<LanvaLix.Baseball.Practice.PracticeSession>();
        PracticeSessions = new PracticeSessionsDataProvider(this, new WebPracticeSessionsDataProvider(webClient, _idFactory), new LocalPracticeSessionsDataProvider(sessions, sessionChanges, _idFactory, timeZonesProvider), sessions, sessionChanges);
        var gameAnnotations = Store<LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation>();
        var gameAnnotationChanges = Changes<LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation>();
        GameAnnotations = new GameAnnotationsDataProvider(this, new WebGameAnnotationsDataProvider(webClient, _idFactory), new LocalGameAnnotationsDataProvider(gameAnnotations, gameAnnotationChanges, _idFactory), gameAnnotations, gameAnnotationChanges);
        var sessionAnnotations = Store<LanvaLix.Annotation.PracticeSessionAnnotation>();
        var sessionAnnotationChanges = Changes<LanvaLix.Annotation.PracticeSessionAnnotation>();
        PracticeSessionAnnotations = new PracticeSessionAnnotationsDataProvider(this, new WebPracticeSessionAnnotationsDataProvider(webClient, _idFactory), new LocalPracticeSessionAnnotationsDataProvider(sessionAnnotations, sessionAnnotationChanges, _idFactory), sessionAnnotations, sessionAnnotationChanges);
        var contentGroups = Store<LanvaLix.Assets.ContentGroup>();
        var contentGroupChanges = Changes<LanvaLix.Assets.ContentGroup>();
        ContentGroups = new ContentGroupsDataProvider(this, new WebContentGroupsDataProvider(webClient, _idFactory), new LocalContentGroupsDataProvider(contentGroups, contentGroupChanges, _idFactory), contentGroups, contentGroupChanges);
        var entityFiles = Store<LanvaLix.Assets.EntityFile>();
        var entityFileChanges = Changes<LanvaLix.Assets.EntityFile>();
        EntityFiles = new EntityFilesDataProvider(this, new WebEntityFilesDataProvider(webClient, _idFactory), new LocalEntityFilesDataProvider(entityFiles, entityFileChanges, _idFactory), entityFiles, entityFileChanges);
        var loggerTracking = Store<LanvaLix.Payroll.BaseballLoggerTracking>();
        Operations = new OperationsDataProvider(this, new WebOperationsDataProvider(webClient), new LocalOperationsDataProvider(loggerTracking, _idFactory), loggerTracking);
        VideoImports = new LocalVideoImportsDataProvider(new Lazy<IPermanentStore<VideoImport>>(Store<VideoImport>));
        var rosters = Store<BaseballTeamRoster>();
        var rosterChanges = Changes<BaseballTeamRoster>();
        // Rosters reads through a second, search-capable roster store, while the plain rosters
        // store also goes to GamePlayers.
        Rosters = new RostersDataProvider(this, new WebRostersDataProvider(webClient, _idFactory), new LocalRostersDataProvider(rosters, rosterChanges, _idFactory), permanentStoreFactory.CreateSearch<BaseballTeamRoster>(), rosterChanges, _idFactory);
        var gamePlayers = Store<BaseballGamePlayer>();
        var gamePlayerChanges = Changes<BaseballGamePlayer>();
        GamePlayers = new GamePlayersDataProvider(this, new WebGamePlayersDataProvider(webClient, _idFactory), new LocalGamePlayersDataProvider(gamePlayers, gamePlayerChanges, _idFactory), gamePlayers, rosters, gamePlayerChanges);
        var sessionPlayers = Store<LanvaLix.Baseball.Practice.PracticeSessionPlayer>();
        var sessionPlayerChanges = Changes<LanvaLix.Baseball.Practice.PracticeSessionPlayer>();
        PracticeSessionPlayers = new PracticeSessionPlayersDataProvider(this, new WebPracticeSessionPlayersDataProvider(webClient, _idFactory), new LocalPracticeSessionPlayersDataProvider(sessionPlayers, sessionPlayerChanges, _idFactory), sessionPlayers, historicalPlayerData, sessionPlayerChanges);
        var umpires = Store<BaseballGameUmpire>();
        var umpireChanges = Changes<BaseballGameUmpire>();
        GameUmpires = new GameUmpiresDataProvider(this, new WebGameUmpiresDataProvider(webClient, _idFactory), new LocalGameUmpiresDataProvider(umpires, umpireChanges, _idFactory), umpires, umpireChanges);
        var workoutGroups = Store<LanvaLix.Baseball.Practice.TrainingWorkoutGroup>();
        var workoutGroupChanges = Changes<LanvaLix.Baseball.Practice.TrainingWorkoutGroup>();
        TrainingWorkoutGroups = new TrainingWorkoutGroupsDataProvider(this, new WebTrainingWorkoutGroupsDataProvider(webClient, _idFactory), new LocalTrainingWorkoutGroupsDataProvider(workoutGroups, workoutGroupChanges, _idFactory), workoutGroups, workoutGroupChanges);
        var workoutLabels = Store<LanvaLix.Baseball.Practice.TrainingWorkoutLabel>();
        var workoutLabelChanges = Changes<LanvaLix.Baseball.Practice.TrainingWorkoutLabel>();
        TrainingWorkoutLabels = new TrainingWorkoutLabelsDataProvider(this, new WebTrainingWorkoutLabelsDataProvider(webClient, _idFactory), new LocalTrainingWorkoutLabelsDataProvider(workoutLabels, workoutLabelChanges, _idFactory), workoutLabels, workoutLabelChanges);
        var venues = Store<Venue>();
        // The venue and referee changes stores go to the local provider only.
        Venues = new VenueDataProvider(this, new WebVenueDataProvider(webClient, _idFactory), new LocalVenueDataProvider(venues, Changes<Venue>(), _idFactory), venues);
        var referees = Store<Referee>();
        Referees = new RefereeDataProvider(this, new WebRefereeDataProvider(webClient, _idFactory), new LocalRefereeDataProvider(referees, Changes<Referee>(), _idFactory), referees);
        var appStorage = Store<LanvaLix.Config.AppStorage>();
        var appStorageChanges = Changes<LanvaLix.Config.AppStorage>();
        Configuration = new ConfigurationDataProvider(this, new WebConfigurationDataProvider(webClient, _idFactory), new LocalConfigurationDataProvider(appStorage, appStorageChanges, _idFactory), appStorage, appStorageChanges);
        var sharedGames = Store<LanvaLix.Baseball.SharedGame>();
        var sharedGameChanges = Changes<LanvaLix.Baseball.SharedGame>();
        SharedGames = new SharedGamesDataProvider(this, new WebSharedGamesDataProvider(webClient, _idFactory), new LocalSharedGamesDataProvider(sharedGames, sharedGameChanges, _idFactory), sharedGames, sharedGameChanges);
        var sharedSessions = Store<LanvaLix.Baseball.SharedPracticeSession>();
        var sharedSessionChanges = Changes<LanvaLix.Baseball.SharedPracticeSession>();
        SharedPracticeSessions = new SharedPracticeSessionsDataProvider(this, new WebSharedPracticeSessionsDataProvider(webClient, _idFactory), new LocalSharedPracticeSessionsDataProvider(sharedSessions, sharedSessionChanges, _idFactory), sharedSessions, sharedSessionChanges);
        // Must come after Assets and VideoImports, which it takes as arguments; built earlier, it
        // would receive null for them.
        Video = new VideoDataProvider(webClient, this, Assets, VideoImports);
        var events = Store<LanvaLix.Baseball.Consolidated.BaseballEventEntity>();
        var eventChanges = Changes<LanvaLix.Baseball.Consolidated.BaseballEventEntity>();
        // The game event and practice event web providers each get their own HttpClientFactory.
        GameEvents = new GameEventsDataProvider(this, new WebGameEventsDataProvider(webClient, _idFactory, new global::Pelberia.Common.Wrappers.HttpClientFactory()), new LocalGameEventsDataProvider(events, eventChanges, _idFactory), events, eventChanges);
        PracticeSessionEvents = new WebPracticeSessionEventsDataProvider(webClient, _idFactory, new global::Pelberia.Common.Wrappers.HttpClientFactory());
        // Cameras have no web side; their provider gets the user context and the encryption
        // service.
        Cameras = new LocalCamerasDataProvider(Store<Camera>(), _idFactory, userContext, encryption);
        // Built last and given this object. CheckConnectionHealth is virtual, so a derived
        // override is read here before the derived constructor body has run.
        Connection = new ConnectionHealth(configuration.SynergyWebClientBaseAddress, this, CheckConnectionHealth);
    }

    /// <summary>
    /// Called once per kind in the constructor; the result is reused wherever a kind needs the same
    /// store.
    /// </summary>
    private IPermanentStore<T> Store<T>() => _permanentStoreFactory.Create<T>(null);

    /// <summary>
    /// Each call builds a new ChangesStore, which receives the changes database as the factory's
    /// CreateChanges method rather than as a ready database.
    /// </summary>
    private IChangesStore<T> Changes<T>() => new ChangesStore<T>(_localDatabaseFactory.CreateChanges, _idFactory, new IdSelector());

    /// <summary>
    /// Hooks for derived classes. Configure calls OnLoggedIn after the profile is set, and only
    /// when the user name changed; it calls OnLoggedOut on logout from a named user.
    /// </summary>
    protected virtual Task OnLoggedIn(User user, bool offline) => Task.CompletedTask;
    protected virtual void OnLoggedOut() { }

    public async Task Configure(User? user, bool offline)
    {
        var prevUser = _currentUser;
        // Compares user names, not instances. Re-configuring the same user, for example switching
        // from offline to online, is not a user change, so neither hook runs and only Mode and the
        // profile are refreshed. Null followed by null also counts as no change.
        var userChanged = user?.Username != _currentUser?.Username;

        _currentUser = user;

        if (user == null)
        {
            this.LogInformation("OfflineData", "User {UserName} logged out.", new object?[] { prevUser?.Username });

            // Logout drops to Local mode and clears the profile. OnLoggedOut runs only when the
            // previous user name was not null.
            Mode = OfflineDataMode.Local;

            _userContext.Current = null;

            if (userChanged) OnLoggedOut();

            return;
        }

        // Mode is published before the profile is built, so ModeChanged subscribers see the new
        // mode while Current still holds the previous profile.
        if (offline)
        {
            Mode = OfflineDataMode.Offline;
        }
        else
        {
            Mode = OfflineDataMode.Online;
        }

        // Construct IUserProfile with telemetry data (fetches team from API)
        // _userContext.Current is only assigned once telemetry is loaded,
        // so downstream components (HostedService) won't start prematurely in online mode.
        _userContext.Current = await CreateConfiguredUserProfileAsync(user, offline);

        // We need to send an empty token, so the security data provider won't send the
        // access token to the web client.
        if (offline)
        {
            _webClient.SetAccessToken(string.Empty);
        }

        this.LogInformation("OfflineData", "Configured for {UserName} / {Offline}.", new object?[] { user.Username, Mode });

        // Runs after the profile and the access token are in place.
        if (userChanged)
        {
            await OnLoggedIn(user, offline);
        }

        return;
    }

    /// <summary>
    /// Sets a bare profile with no scopes or team data, bypassing Configure. _currentUser stays as
    /// it was, no hook runs, and Mode changes only when setOfflineMode is true.
    /// </summary>
    public void InitializeLocalDatabase(string userId, string username, bool setOfflineMode)
    {
        _userContext.Current = new UserProfile(userId, username);

        if (setOfflineMode)
        {
            Mode = OfflineDataMode.Offline;
        }
    }

    /// <summary>
    /// Loads the team first. If the current profile has the same user id, it refreshes that
    /// instance and returns it; otherwise it builds a new profile.
    /// </summary>
    private async Task<UserProfile> CreateConfiguredUserProfileAsync(User user, bool offline)
    {
        var team = await LoadTeamForUserProfileAsync(user.TeamId.Id, offline);

        // Update existing profile in-place (same UserId) to avoid creating duplicate instances.
        if (_userContext.Current is UserProfile existing && existing.UserId == user.Id)
        {
            existing.UpdateTeamTelemetry(user, team);
            return existing;
        }

        // New profile for a different user (login)
        return new UserProfile(user, team);
    }

    /// <summary>
    /// A failed team load is logged and yields null, so the profile is still created, with only the
    /// sport name filled.
    /// </summary>
    private async Task<Team?> LoadTeamForUserProfileAsync(string teamId, bool offline)
    {
        try
        {
            // The teams provider reads the local store offline and the server online (Mode is
            // already set for this configuration).
            return (await Teams.GetById([teamId]).ConfigureAwait(false)).FirstOrDefault();
        }
        catch (Exception ex)
        {
            this.LogWarning("OfflineData", ex,
                $"Could not load team {teamId} for UserProfile telemetry.");
            return null;
        }
    }

    /// <summary>
    /// Neither property has a setter or an override here, so both read false unless a derived class
    /// overrides them.
    /// </summary>
    protected virtual bool CheckConnectionHealth { get; }

    protected virtual bool RebuildFullTextSearchIndexesOnUserChanged { get; }

    public virtual Task CopyOfflineDatabase(string newAppDataDirPath)
    {
        var oldDataFolderPath = GetUserOfflineFolder();
        var newDataFolderPath = GetUserOfflineFolder(null, newAppDataDirPath);

        DirectoryInfo diSource = new (oldDataFolderPath);
        DirectoryInfo diTarget = new (newDataFolderPath);

        return Task.Run(() => DirectoryHelper.CopyAll(diSource, diTarget));
    }

    /// <summary>
    /// Ignores the path; it only raises Changed on the user context and leaves Current as it is.
    /// </summary>
    public virtual Task SwitchOfflineDatabase(string newAppDataDirPath)
    {
        _userContext.RaiseChanged();

        return Task.CompletedTask;
    }

    public virtual Task DeleteOfflineDatabase(string oldAppDataDirPath)
    {
        var oldDataFolderPath = GetUserOfflineFolder(null, oldAppDataDirPath);

        // A missing folder is not an error. Otherwise the folder is deleted recursively on a
        // thread pool thread.
        if (!Directory.Exists(oldDataFolderPath)) return Task.CompletedTask;

        return Task.Run(() => Directory.Delete(oldDataFolderPath, true));
    }

    /// <summary>
    /// Both Dispose() and the finalizer end here, and both only dispose _disposables.
    /// </summary>
    protected virtual void Dispose(bool disposing) => _disposables.Dispose();

    public virtual void Dispose()
    {
        // Dispose of unmanaged resources.
        Dispose(true);
        // Suppress finalization.
        GC.SuppressFinalize(this);
    }

    ~OfflineBaseballDataProvider()
    {
        Dispose(false);
    }

    /// <summary>
    /// Setting the current value again publishes nothing, so subscribers see only real transitions.
    /// The setter is protected, so outside code changes the mode through Configure or
    /// InitializeLocalDatabase.
    /// </summary>
    public OfflineDataMode Mode
    {
        get => _offlineModeSubject.Value;
        protected set
        {
            if (_offlineModeSubject.Value == value) return;

            _offlineModeSubject.OnNext(value);
        }
    }
    public ISportDataProvider Sport { get; }
    public ITeamDataProvider Teams { get; }
    public IPlayerDataProvider Players { get; }
    /// <summary>
    /// Games, PracticeSessions and Video have protected setters, so a derived class can replace
    /// them after construction.
    /// </summary>
    public IGameDataProvider Games { get; protected set; }
    public IAssetDataProvider Assets { get; }
    public IGameEventDataProvider GameEvents { get; }
    public IPracticeSessionDataProvider PracticeSessions { get; protected set; }
    public IPracticeSessionEventDataProvider PracticeSessionEvents { get; }
    public IGameAnnotationDataProvider GameAnnotations { get; }
    public IPracticeSessionAnnotationDataProvider PracticeSessionAnnotations { get; }
    public IContentGroupDataProvider ContentGroups { get; }
    public IReportDataProvider Reports { get; }
    public ISecurityDataProvider Security { get; }
    public IEntityFileDataProvider EntityFiles { get; }
    public IOperationsDataProvider Operations { get; }
    public ICameraDataProvider Cameras { get; }
    public IOfflineStateDataProvider OfflineState { get; }
    public IVideoImportsDataProvider VideoImports { get; }
    public IDataFileDataProvider DataFiles { get; }
    public IFileDownloadDataProvider FileDownloads { get; }
    public ILeagueDataProvider Leagues { get; }
    public ISeasonDataProvider Seasons { get; }
    public ICompetitionDataProvider Competitions { get; }
    public IRosterDataProvider Rosters { get; }
    public IGamePlayerDataProvider GamePlayers { get; }
    public IPracticeSessionPlayerDataProvider PracticeSessionPlayers { get; }
    public IGameUmpireDataProvider GameUmpires { get; }
    public ITrainingWorkoutGroupDataProvider TrainingWorkoutGroups { get; }
    public ITrainingWorkoutLabelDataProvider TrainingWorkoutLabels { get; }
    public IVideoDataProvider Video { get; protected set; }
    public IEditorDataProvider Editor { get; }
    public ISharedAssetDataProvider SharedAssets { get; }
    public IVenueDataProvider Venues { get; }
    public IRefereeDataProvider Referees { get; }
    public IConnectionHealth Connection { get; }
    public IConfigurationDataProvider Configuration { get; }
    public ISharedGameDataProvider SharedGames { get; }
    public ISharedPracticeSessionDataProvider SharedPracticeSessions { get; }
    public IMetadataDataProvider Metadata { get; }
    /// <summary>
    /// The internal member and the explicit interface member expose the same subject, which gives
    /// the current mode on subscribe and then each later change.
    /// </summary>
    internal IObservable<OfflineDataMode> ModeChanged => _offlineModeSubject;
    IObservable<OfflineDataMode> IOfflineSupportDataProviderContext.ModeChanged => _offlineModeSubject;

    /// <summary>
    /// Defaults for derived classes: nothing is marked for offline sync, every aggregate root is
    /// reported as present, and marking for sync does nothing.
    /// </summary>
    public virtual bool ShoudSyncToOffline(string aggRootId, AggregateRootType aggRootType) => false;

    public virtual bool AggregateRootExists(string aggRootId, AggregateRootType aggRootType) => true;

    public virtual Task MarkAsReadyForSync(IReadOnlyDictionary<AggregateRootType, IEnumerable<string>> rootIdsByRootType) => Task.CompletedTask;

    /// <summary>
    /// Returns a handle whose disposal removes the callback. List.Remove drops one matching entry,
    /// so a callback registered twice needs two disposals.
    /// </summary>
    public IDisposable RegisterRetryQueryConfirmation(Func<(Exception? ex, bool ping, CancellationToken cancellation), Task<bool?>> confirmation)
    {
        _confirmRetryInterceptors.Add(confirmation);

        return Disposable.Create(() => _confirmRetryInterceptors.Remove(confirmation));
    }

    /// <summary>
    /// With no callbacks the answer is false. Callbacks run one at a time in registration order,
    /// and the first answer other than true (false or null) is returned at once, skipping the rest.
    /// An exception while cancellation is requested yields false; other exceptions propagate.
    /// Example: answers true then null give null; all true gives true.
    /// </summary>
    public async Task<bool?> ConfirmRetry(Exception ex, bool ping, CancellationToken cancellation)
    {
        if (_confirmRetryInterceptors.IsEmpty())
            return false;

        foreach (var confirmCallback in _confirmRetryInterceptors)
        {
            try
            {
                var answer = await confirmCallback((ex, ping, cancellation));

                if (answer != true) return answer;
            }
            catch when (cancellation.IsCancellationRequested)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A null or empty username falls back to the current user's, and a null or empty app directory
    /// to the configured one for that user. The result is
    /// appDataDir/EnvironmentFolderName/username/Offline.
    /// </summary>
    private string GetUserOfflineFolder(string? username = null, string? appDataDirPath = null)
    {
        if (string.IsNullOrEmpty(username))
        {
            username = _userContext.Current.UserName;
        }

        if (string.IsNullOrEmpty(appDataDirPath))
        {
            appDataDirPath = _configuration.GetUserAppDir(username);
        }

        return Path.Combine(appDataDirPath, _configuration.EnvironmentFolderName, username, "Offline");
    }

    private string GetUserOfflineFolder(IUserContext user) => GetUserOfflineFolder(user.Current.UserName);
}
