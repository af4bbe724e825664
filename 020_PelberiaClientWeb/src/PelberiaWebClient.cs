/*
 * Builds a client for the Pelberia web API. The constructor fills a local dependency container
 * with settings, transport types (URI builder, JSON serializer, web API client, web client), a
 * user store and a caller application. It then maps each listed command interface to its web
 * implementation and resolves one commands container per area into read-only properties. The
 * session commands, user store and web API client are kept in private fields, and the login,
 * logout and token methods read and write the user token through that one user store. Get<T> sends
 * raw GET requests under the baseball base address, and Dispose releases the web API client.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Assets;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Api.Commands.Config;
using Pelberia.Api.Commands.Editor;
using Pelberia.Api.Commands.Encode;
using Pelberia.Api.Commands.Mobile;
using Pelberia.Api.Commands.Notification;
using Pelberia.Api.Commands.Operations;
using Pelberia.Api.Commands.OperationsLegacy;
using Pelberia.Api.Commands.Tagging;
using Pelberia.Api.Commands.Scraped;
using Pelberia.Api.Commands.Security;
using Pelberia.Api.Commands.Sport;
using Pelberia.Api.Commands.Ticketing;
using Pelberia.Api.Commands.VideoAnalysis;
using Pelberia.Client.Web.Assets;
using Pelberia.Client.Web.Baseball;
using Pelberia.Client.Web.Basketball;
using Pelberia.Client.Web.Config;
using Pelberia.Client.Web.Editor;
using Pelberia.Client.Web.Encode;
using Pelberia.Client.Web.Mobile;
using Pelberia.Client.Web.Notification;
using Pelberia.Client.Web.Notification.Enqueue;
using Pelberia.Client.Web.Operations;
using Pelberia.Client.Web.Scraped;
using Pelberia.Client.Web.Operations.Basketball;
using Pelberia.Client.Web.Operations.Baseball;
using Pelberia.Client.Web.OperationsLegacy;
using Pelberia.Client.Web.Operations.QA;
using Pelberia.Client.Web.Security;
using Pelberia.Client.Web.Sport;
using Pelberia.Client.Web.Tagging;
using Pelberia.Client.Web.Ticketing;
using Pelberia.Client.Web.VideoAnalysis;
using Pelberia.Client.Web.Transport;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Scraped.Baseball;
using LanvaLix.Scraped.Softball;
using LanvaLix.Security;
using LanvaLix.Softball.Consolidated;
using Pelberia.Client;

namespace Pelberia.Client.Web
{
    /// <summary>
    /// Exposes the API as a set of area containers (Sport, Basketball, Baseball, Softball and the
    /// rest), all built once in the constructor. The dependency container is only a local there and
    /// is not kept, so nothing can be registered or resolved after construction.
    /// </summary>
    public class PelberiaWebClient : IPelberiaClient, IDisposable
    {
        /// <summary>
        /// This is process-wide and shared by every PelberiaWebClient. Each new client reads it
        /// only in its constructor, so set it before constructing a client.
        /// </summary>
        public static Boolean AutoDecompression { get; set; } = true;

        /// <summary>
        /// Only baseAddress is required, and it is read only when settings is null, so a caller
        /// passing settings must put the addresses in them. userStore and callerApplication replace
        /// default registrations. httpClient adds a registration that is otherwise absent. Settings
        /// are finished and registered before any command type. userToken is written last, after
        /// every Resolve, into the store held in the userStore field.
        /// </summary>
        public PelberiaWebClient(
                String baseAddress, 
                String userToken = null, 
                IWebClientSettings settings = null, 
                Func<HttpClient> httpClient = null, 
                IUserStore userStore = null,
                ICallerApplication callerApplication = null
            )
        {
            // Every registration below goes into this local container, and the Resolve calls at
            // the end of the constructor are the only reads of it.
            Container c = new Container();

            // With no settings, defaults are derived from baseAddress alone. A caller-supplied
            // settings object is used as given, apart from the decompression overwrite that
            // follows.
            if(settings == null) 
            {
                settings = WebClientSettings.GetDefaultSettings(baseAddress);
            }

            // This overwrites the flag even on caller-supplied settings, so any value the caller
            // set there is lost and the static property wins. Because the caller's object is
            // modified in place, one settings object shared by two clients built under different
            // static values ends up with the last value written.
            settings.AutoDecompression = AutoDecompression;

            // The settings object itself is registered, with the decompression flag already
            // applied, so any registered type that takes IWebClientSettings is given this object.
            c.RegisterInstance(settings);
            // Transport types are registered by interface. The command types below are mapped in
            // the same container, so any of them that depend on these interfaces get these
            // implementations.
            c.Register<IUriBuilder, AbsoluteUriBuilder>();
            c.Register<ISerializer, JsonSerializer>();
            c.Register<IWebApiClient, WebApiClient>();
            c.Register<IWebClient, WebClient>();
            // A null callerApplication falls back to the reflection-based implementation, so an
            // instance is always registered for the interface by the next line.
            if (callerApplication == null)
            {
                callerApplication = new ReflectionBasedCallerApplication();
            }
            c.RegisterInstance(callerApplication);

            // A supplied store is registered as that instance, so the caller and this client share
            // one token holder. With no store, the container is given the UserStore type to build.
            if (userStore != null)
            {
                c.RegisterInstance(userStore);
            }
            else
            {
                // With this branch the store is created by the container, and the only way to
                // reach it from outside is through the token methods of this class.
                c.Register<IUserStore, UserStore>();
            }

            // The factory is registered only when given, and it is a Func, so it supplies
            // HttpClient objects rather than being one. With null, no Func<HttpClient>
            // registration is made here.
            if (httpClient != null)
            {
                c.RegisterInstance(httpClient);
            }

            // API Model -> Commands

            c.Register<ILeaguesCommands, LeaguesCommands>();
            // Sport area. The SportCommandsContainer registration closes the group and is what the
            // Sport property is resolved from.
            c.Register<ICompetitionsCommands, CompetitionsCommands>();
            c.Register<IDivisionsCommands, DivisionsCommands>();
            c.Register<IConferencesCommands, ConferencesCommands>();
            c.Register<IGamesCommands, GamesCommands>();
            // Full names are required here and on similar lines. Several imported namespaces
            // (Sport, Basketball, Baseball, Editor, Assets, Scraped) declare the same short names,
            // such as IPlayersCommands, ITeamsCommands, IPlaylistsCommands, IReportsCommands,
            // IPracticeSessionCommands, IAnglesCommands and IBaseballBoxscoreCommands, so a short
            // name would be ambiguous and would not compile.
            c.Register<Pelberia.Api.Commands.Sport.IPlayersCommands, Pelberia.Client.Web.Sport.PlayersCommands>();
            c.Register<ISeasonsCommands, SeasonsCommands>();
            c.Register<ISportsCommands, SportsCommands>();
            c.Register<Pelberia.Api.Commands.Sport.ITeamsCommands, Pelberia.Client.Web.Sport.TeamsCommands>();
            // Game players are mapped twice, once for Player and once for PlayerRef. Each closed
            // generic form is a separate mapping, so a request for another type argument finds
            // nothing registered here.
            c.Register<IGamePlayersCommands<LanvaLix.Sport.Player>, GamePlayerCommands<LanvaLix.Sport.Player>>();
            c.Register<IGamePlayersCommands<LanvaLix.Sport.PlayerRef>, GamePlayerCommands<LanvaLix.Sport.PlayerRef>>();
            c.Register<IHideGamePlayerFlagsCommands, HideGamePlayerFlagsCommands>();
            c.Register<ITeamRostersCommands<LanvaLix.Sport.Player>, TeamRostersCommands<LanvaLix.Sport.Player>>();
            c.Register<IPositionsCommands, PositionsCommands>();
            c.Register<ISportAnnotationsCommands, SportAnnotationsCommands>();
            c.Register<IUploadCommands, UploadCommands>();

            // The individual command registrations are never resolved directly in this class. Only
            // the area containers, sessions, user store and web API client are, at the end of the
            // constructor.
            c.Register<ISportCommandsContainer, SportCommandsContainer>();

            // Basketball area. It ends with the BasketballCommandsContainer registration, which
            // backs the Basketball property.
            c.Register<IBoxscoresCommands, BoxscoresCommands>();
            c.Register<IBasketballLeaguesCommands, BasketballLeaguesCommands>();
            c.Register<IBasketballCompetitionsCommands, BasketballCompetitionsCommands>();
            c.Register<IBasketballConferencesCommands, BasketballConferencesCommands>();
            c.Register<IBasketballDivisionsCommands, BasketballDivisionsCommands>();
            c.Register<IBasketballTeamsCommands, BasketballTeamsCommands>();
            c.Register<Pelberia.Api.Commands.Basketball.IPlaylistsCommands, Pelberia.Client.Web.Basketball.PlaylistsCommands>();
            c.Register<ILiveCommands, LiveCommands>();
            c.Register<Pelberia.Api.Commands.Basketball.IReportsCommands, Pelberia.Client.Web.Basketball.ReportsCommands>();
            c.Register<IPossessionEventsCommands, PossessionEventsCommands>();
            c.Register<Pelberia.Api.Commands.Basketball.IPlayersCommands, Pelberia.Client.Web.Basketball.PlayersCommands>();
            c.Register<ICustomerTagsCommands, CustomerTagsCommands>();
            c.Register<IBasketballAnnotationCommands, BasketballAnnotationsCommands>();
            // This container is what the Basketball property is resolved from.
            c.Register<IBasketballCommandsContainer, BasketballCommandsContainer>();

            // Baseball and softball share one set of generic command types. Many entries below
            // come in pairs, closed over BaseballEventEntity or SoftballEventEntity, over the
            // baseball or softball player types, or over the two game types.
            c.Register<IBaseballEventsCommands, BaseballEventsCommands>();
            c.Register<IBaseballConsolidatedEventsCommands<BaseballEventEntity>, BaseballConsolidatedEventsCommands<BaseballEventEntity>>();
            c.Register<IBaseballConsolidatedEventsCommands<SoftballEventEntity>, BaseballConsolidatedEventsCommands<SoftballEventEntity>>();
            // The game-player commands take two type arguments, the player type and the
            // game-player type, and each sport closes both.
            c.Register<IBaseballGamePlayersCommands<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.BaseballGamePlayer>, BaseballGamePlayerCommands<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.BaseballGamePlayer>>();
            c.Register<IBaseballGamePlayersCommands<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.SoftballGamePlayer>, BaseballGamePlayerCommands<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.SoftballGamePlayer>>();
            c.Register<IDeprecatedPlayersCommands<LanvaLix.Sport.BaseballPlayer>, DeprecatedPlayersCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IDeprecatedPlayersCommands<LanvaLix.Sport.SoftballPlayer>, DeprecatedPlayersCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IBaseballGameUmpiresCommands, BaseballGameUmpiresCommands>();
            c.Register<IBaseballTeamRostersCommands<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.BaseballTeamRoster>, BaseballTeamRostersCommands<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.BaseballTeamRoster>>();
            c.Register<IBaseballTeamRostersCommands<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.SoftballTeamRoster>, BaseballTeamRostersCommands<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.SoftballTeamRoster>>();
            c.Register<IPitchReportCommands<BaseballEventEntity>, PitchReportCommands<BaseballEventEntity>>();
            c.Register<IPitchReportCommands<SoftballEventEntity>, PitchReportCommands<SoftballEventEntity>>();
            c.Register<IPitchGameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>, PitchGameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>>();
            c.Register<IEventReportsCommands, EventReportsCommands>();
            c.Register<IMultiSessionReportsCommands, MultiSessionReportsCommands>();
            c.Register<IMultiGameReportsCommands, MultiGameReportsCommands>();
            c.Register<IEventGameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>, EventGameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>>();
            c.Register<IEventGameReportsCommands<LanvaLix.Sport.Baseball.SoftballGame>, EventGameReportsCommands<LanvaLix.Sport.Baseball.SoftballGame>>();
            c.Register<IGameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>, GameReportsCommands<LanvaLix.Sport.Baseball.BaseballGame>>();
            c.Register<IGameReportsCommands<LanvaLix.Sport.Baseball.SoftballGame>, GameReportsCommands<LanvaLix.Sport.Baseball.SoftballGame>>();
            c.Register<IEventBatterReportsCommands<LanvaLix.Sport.BaseballPlayer>, EventBatterReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IEventBatterReportsCommands<LanvaLix.Sport.SoftballPlayer>, EventBatterReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IPracticeEventBatterReportsCommands<LanvaLix.Sport.BaseballPlayer>, PracticeEventBatterReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IPracticeEventBatterReportsCommands<LanvaLix.Sport.SoftballPlayer>, PracticeEventBatterReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IEventPitcherReportsCommands<LanvaLix.Sport.BaseballPlayer>, EventPitcherReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IEventPitcherReportsCommands<LanvaLix.Sport.SoftballPlayer>, EventPitcherReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IPracticeEventPitcherReportsCommands<LanvaLix.Sport.BaseballPlayer>, PracticeEventPitcherReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IPracticeEventPitcherReportsCommands<LanvaLix.Sport.SoftballPlayer>, PracticeEventPitcherReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            
            // The five type arguments fix one sport's player, game, game-player, roster and event
            // types. The baseball and softball containers are two separate registrations that
            // differ in every argument, and the Baseball and Softball properties are resolved from
            // exactly these two closed types.
            c.Register<IBaseballCommandsContainer<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.Baseball.BaseballGame, LanvaLix.Sport.BaseballGamePlayer, LanvaLix.Sport.BaseballTeamRoster, BaseballEventEntity>, BaseballCommandsContainer<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.Baseball.BaseballGame, LanvaLix.Sport.BaseballGamePlayer, LanvaLix.Sport.BaseballTeamRoster, BaseballEventEntity>>();
            c.Register<IBaseballCommandsContainer<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.Baseball.SoftballGame, LanvaLix.Sport.SoftballGamePlayer, LanvaLix.Sport.SoftballTeamRoster, SoftballEventEntity>, Pelberia.Api.Commands.Baseball.BaseballCommandsContainer<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.Baseball.SoftballGame, LanvaLix.Sport.SoftballGamePlayer, LanvaLix.Sport.SoftballTeamRoster, SoftballEventEntity>>();


            // Per-role event reports for base runner, fielder and catcher. Each role has a game
            // form and a practice form, and each form is closed over both player types, which
            // gives four registrations per role.
            c.Register<IEventBaseRunnerReportsCommands<LanvaLix.Sport.BaseballPlayer>, EventBaseRunnerReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IEventBaseRunnerReportsCommands<LanvaLix.Sport.SoftballPlayer>, EventBaseRunnerReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IPracticeEventBaseRunnerReportsCommands<LanvaLix.Sport.BaseballPlayer>, PracticeEventBaseRunnerReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IPracticeEventBaseRunnerReportsCommands<LanvaLix.Sport.SoftballPlayer>, PracticeEventBaseRunnerReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IEventFielderReportsCommands<LanvaLix.Sport.BaseballPlayer>, EventFielderReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IEventFielderReportsCommands<LanvaLix.Sport.SoftballPlayer>, EventFielderReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IPracticeEventFielderReportsCommands<LanvaLix.Sport.BaseballPlayer>, PracticeEventFielderReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IPracticeEventFielderReportsCommands<LanvaLix.Sport.SoftballPlayer>, PracticeEventFielderReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IEventCatcherReportsCommands<LanvaLix.Sport.BaseballPlayer>, EventCatcherReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IEventCatcherReportsCommands<LanvaLix.Sport.SoftballPlayer>, EventCatcherReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IPracticeEventCatcherReportsCommands<LanvaLix.Sport.BaseballPlayer>, PracticeEventCatcherReportsCommands<LanvaLix.Sport.BaseballPlayer>>();
            c.Register<IPracticeEventCatcherReportsCommands<LanvaLix.Sport.SoftballPlayer>, PracticeEventCatcherReportsCommands<LanvaLix.Sport.SoftballPlayer>>();
            c.Register<IBaseballAnnotationsCommands, BaseballAnnotationsCommands>();
            c.Register<IEventAssetsCommands, EventAssetsCommands>();
            c.Register<IBaseballTeamLoggerTemporalEventAnnotationsCommands, BaseballTeamLoggerTemporalEventAnnotationsCommands>();
            c.Register<Pelberia.Api.Commands.Baseball.IBaseballBoxscoreCommands, Pelberia.Client.Web.Baseball.BaseballBoxscoreCommands>();
            c.Register<IHistoricalPlayerDataReportsCommands, HistoricalPlayerDataReportsCommands>();
            c.Register<IBaseballPlayByPlayCommands, BaseballPlayByPlayCommands>();
            c.Register<ITranslationCommands, TranslationCommands>();
            c.Register<Pelberia.Api.Commands.Baseball.IPracticeSessionCommands, Pelberia.Client.Web.Baseball.PracticeSessionCommands>();
            c.Register<IPracticeSessionPlayerCommands, PracticeSessionPlayerCommands>();
            c.Register<IPracticeEventCommands, PracticeEventCommands>();
            c.Register<ITrainingWorkoutLabelCommands, TrainingWorkoutLabelCommands>();
            c.Register<ITrainingWorkoutGroupCommands, TrainingWorkoutGroupCommands>();
            c.Register<IPracticeEventAssetsCommands, PracticeEventAssetsCommands>();
            c.Register<ISharedGameCommands, SharedGameCommands>();
            c.Register<ISharedPracticeSessionCommands, SharedPracticeSessionCommands>();
            c.Register<Pelberia.Api.Commands.Baseball.IPlayersCommands, Pelberia.Client.Web.Baseball.PlayersCommands>();
            c.Register<Pelberia.Api.Commands.Baseball.ITeamsCommands, Pelberia.Client.Web.Baseball.TeamsCommands>();
            c.Register<Pelberia.Api.Commands.Baseball.IAnglesCommands, Pelberia.Client.Web.Baseball.AnglesCommands>();
            c.Register<ISharedVideoCommands, SharedVideoCommands>();
            // From here, most report kinds pair one non-generic report command with a playlist
            // command closed over both event entity types. Base running, for example, has one
            // report plus two playlist registrations. Box score adds a practice report, and pitch
            // limit has a report only.
            c.Register<IBaseRunningReportCommands, BaseRunningReportCommands>();
            c.Register<IBaseRunningPlaylistCommands<BaseballEventEntity>, BaseRunningPlaylistCommands<BaseballEventEntity>>();
            c.Register<IBaseRunningPlaylistCommands<SoftballEventEntity>, BaseRunningPlaylistCommands<SoftballEventEntity>>();
            c.Register<IBipReportCommands, BipReportCommands>();
            c.Register<IBipPlaylistCommands<BaseballEventEntity>, BipPlaylistCommands<BaseballEventEntity>>();
            c.Register<IBipPlaylistCommands<SoftballEventEntity>, BipPlaylistCommands<SoftballEventEntity>>();
            c.Register<IBuntsReportCommands, BuntsReportCommands>();
            c.Register<IBuntsPlaylistCommands<BaseballEventEntity>, BuntsPlaylistCommands<BaseballEventEntity>>();
            c.Register<IBuntsPlaylistCommands<SoftballEventEntity>, BuntsPlaylistCommands<SoftballEventEntity>>();
            c.Register<IFieldingReportCommands, FieldingReportCommands>();
            c.Register<IFieldingPlaylistCommands<BaseballEventEntity>, FieldingPlaylistCommands<BaseballEventEntity>>();
            c.Register<IFieldingPlaylistCommands<SoftballEventEntity>, FieldingPlaylistCommands<SoftballEventEntity>>();
            c.Register<IHittingReportCommands, HittingReportCommands>();
            c.Register<IHittingPlaylistCommands<BaseballEventEntity>, HittingPlaylistCommands<BaseballEventEntity>>();
            c.Register<IHittingPlaylistCommands<SoftballEventEntity>, HittingPlaylistCommands<SoftballEventEntity>>();
            c.Register<IPitchingReportCommands, PitchingReportCommands>();
            c.Register<IPitchingPlaylistCommands<BaseballEventEntity>, PitchingPlaylistCommands<BaseballEventEntity>>();
            c.Register<IPitchingPlaylistCommands<SoftballEventEntity>, PitchingPlaylistCommands<SoftballEventEntity>>();
            c.Register<IThrowingReportCommands, ThrowingReportCommands>();
            c.Register<IThrowingPlaylistCommands<BaseballEventEntity>, ThrowingPlaylistCommands<BaseballEventEntity>>();
            c.Register<IThrowingPlaylistCommands<SoftballEventEntity>, ThrowingPlaylistCommands<SoftballEventEntity>>();
            c.Register<IEventBoxScoreReportCommands, EventBoxScoreReportCommands>();
            c.Register<IPracticeEventBoxScoreReportCommands, PracticeEventBoxScoreReportCommands>();
            c.Register<IEventBoxScorePlaylistCommands<BaseballEventEntity>, EventBoxScorePlaylistCommands<BaseballEventEntity>>();
            c.Register<IEventBoxScorePlaylistCommands<SoftballEventEntity>, EventBoxScorePlaylistCommands<SoftballEventEntity>>();
            c.Register<IPitchCountPlaylistCommands<BaseballEventEntity>, PitchCountPlaylistCommands<BaseballEventEntity>>();
            c.Register<IPitchCountPlaylistCommands<SoftballEventEntity>, PitchCountPlaylistCommands<SoftballEventEntity>>();
            c.Register<IPitchCountReportCommands, PitchCountReportCommands>();
            c.Register<IPickoffCountPlaylistCommands<BaseballEventEntity>, PickoffCountPlaylistCommands<BaseballEventEntity>>();
            c.Register<IPickoffCountPlaylistCommands<SoftballEventEntity>, PickoffCountPlaylistCommands<SoftballEventEntity>>();
            c.Register<IPickoffCountReportCommands, PickoffCountReportCommands>();
            c.Register<IPitchBoxScoreReportCommands, PitchBoxScoreReportCommands>();
            c.Register<IPitchBoxScorePlaylistCommands<BaseballEventEntity>, PitchBoxScorePlaylistCommands<BaseballEventEntity>>();
            c.Register<IPitchBoxScorePlaylistCommands<SoftballEventEntity>, PitchBoxScorePlaylistCommands<SoftballEventEntity>>();
            c.Register<IPitchLimitReportCommands, PitchLimitReportCommands>();
            c.Register<IPitchSummaryReportCommands, PitchSummaryReportCommands>();
            c.Register<IPitchSummaryPlaylistCommands<BaseballEventEntity>, PitchSummaryPlaylistCommands<BaseballEventEntity>>();
            c.Register<IPitchSummaryPlaylistCommands<SoftballEventEntity>, PitchSummaryPlaylistCommands<SoftballEventEntity>>();           
            c.Register<IPlateAppearancePlaylistCommands<BaseballEventEntity>, PlateAppearancePlaylistCommands<BaseballEventEntity>>();
            c.Register<IPlateAppearancePlaylistCommands<SoftballEventEntity>, PlateAppearancePlaylistCommands<SoftballEventEntity>>();
            c.Register<IPlateAppearanceReportCommands, PlateAppearanceReportCommands>();
            c.Register<IPlateDisciplineReportCommands, PlateDisciplineReportCommands>();
            c.Register<IPlateDisciplinePlaylistCommands<BaseballEventEntity>, PlateDisciplinePlaylistCommands<BaseballEventEntity>>();
            c.Register<IPlateDisciplinePlaylistCommands<SoftballEventEntity>, PlateDisciplinePlaylistCommands<SoftballEventEntity>>();
            // Search and logger feedback close the baseball group and are non-generic.
            c.Register<IBaseballSearchCommands, BaseballSearchCommands>();
            c.Register<ILoggerFeedbackCommands, LoggerFeedbackCommands>();

            // Security area: permission, permission-group, fingerprint and user commands.
            c.Register<IPermissionsCommands, PermissionsCommands>();
            c.Register<IPermissionGroupsCommands, PermissionGroupsCommands>();
            c.Register<IFingerprintsCommands, FingerprintsCommands>();
            c.Register<IUsersCommands, UsersCommands>();

            c.Register<IExternalRefreshTokensCommands, ExternalRefreshTokensCommands>();
            // ISessionCommands is also resolved on its own into the sessions field, which Login,
            // Logout and the code and access methods call.
            c.Register<ISessionCommands, SessionCommands>();
            // The Security property is resolved from this registration.
            c.Register<ISecurityCommandsContainer, SecurityCommandsContainer>();

            // Editor area. Playlists, reports and practice sessions here need full names because
            // the basketball and baseball namespaces declare the same short names.
            c.Register<ICustomerEditsCommands, CustomerEditsCommands>();
            c.Register<ICustomerClipsCommands, CustomerClipsCommands>();
            c.Register<ITextOverlaysCommands, TextOverlaysCommands>();
            c.Register<ILocalCaptureEventCommands, LocalCaptureEventCommands>();
            c.Register<ITagHierarchiesCommands, TagHierarchiesCommands>();
            c.Register<IUserTagsCommands, UserTagsCommands>();
            c.Register<IEditsFoldersCommands, EditsFoldersCommands>();
            c.Register<IEditorFoldersCommands, EditorFoldersCommands>();
            c.Register<Pelberia.Api.Commands.Editor.IPracticeSessionCommands, Pelberia.Client.Web.Editor.PracticeSessionCommands>();
            c.Register<IEditorCommandsContainer, EditorCommandsContainer>();
            c.Register<Pelberia.Api.Commands.Editor.IPlaylistsCommands, Pelberia.Client.Web.Editor.PlaylistsCommands>();
            c.Register<ILiveCommands, LiveCommands>();
            c.Register<Pelberia.Api.Commands.Editor.IReportsCommands, Pelberia.Client.Web.Editor.ReportsCommands>();
            c.Register<IGenericItemCommands, GenericItemCommands>();
            c.Register<IChatMessageCommands, ChatMessageCommands>();
           
            c.Register<IVenuesCommands, VenuesCommands>();

            // Game tracking, job, upload, RTMP endpoint and encode commands, closed by the encode
            // container that backs the Encode property.
            c.Register<IGameTrackerCommands, GameTrackerCommands>();
            c.Register<IContainersCommands, ContainersCommands>();
            c.Register<IJobsCommands, JobsCommands>();
            c.Register<IUploadJobCommands, UploadJobCommands>();
            c.Register<IGameChatCommands, GameChatCommands>();
            c.Register<IJobChainsCommands, JobChainsCommands>();
            c.Register<IEncodeJobCommands, EncodeJobCommands>();
            c.Register<IRtmpEndpointCommands, RtmpEndpointCommands>();
            c.Register<IEncodeInstanceCommands, EncodeInstanceCommands>();
            c.Register<IEncodeNotificationCommands, EncodeNotificationCommands>();
            c.Register<IEncodeUploadFileCommands, EncodeUploadFileCommands>();
            c.Register<ITalneRaCommands, TalneRaCommands>();
            c.Register<IUploadFileCommands, UploadFileCommands>();
            // The Encode property is resolved from this registration.
            c.Register<IEncodeCommandsContainer, EncodeCommandsContainer>();

            // Data repair and logger training commands, followed by two containers: the Operations
            // and OperationsLegacy properties are resolved from them separately.
            c.Register<IPlayerDataRepairCommands, PlayerDataRepairCommands>();
            c.Register<IGameDataRepairCommands, GameDataRepairCommands>();
            c.Register<ILoggerTrainingCommands, LoggerTrainingCommands>();
            c.Register<IOperationsCommandsContainer, OperationsCommandsContainer>();
            c.Register<IOperationsLegacyCommandsContainer, OperationsLegacyCommandsContainer>();

            c.Register<IGameWorkQueueCommands, GameWorkQueueCommands>();
            c.Register<ICustomerCommands, CustomerCommands>();
            c.Register<IBatballLoggerConfigurationsCommands, BatballLoggerConfigurationsCommands>();
            c.Register<IBasketballLoggerTrackingCommands, BasketballLoggerTrackingCommands>();
            c.Register<IQaReportsCommands, QaReportsCommands>();
            // IGamePipelineCommands is bound to the baseball pipeline implementation. Basketball
            // uses its own interface, IBasketballGamePipelineCommands, registered further down, so
            // the two pipelines are reached through different interfaces.
            c.Register<IGamePipelineCommands, BaseballGamePipelineCommands>();

            // Config area: storage, tagging templates, time zones, countries and states. It closes
            // with the container behind the Config property.
            c.Register<IApplicationStorageCommands, ApplicationStorageCommands>();
            c.Register<ITaggingTemplatesCommands, TaggingTemplatesCommands>();
            c.Register<ITimeZonesCommands, TimeZonesCommands>();
            c.Register<ICountriesCommands, CountriesCommands>();
            c.Register<IStatesCommands, StatesCommands>();
            c.Register<IConfigCommandsContainer, ConfigCommandsContainer>();

            // Assets area. The AnglesCommands name here is qualified because the baseball
            // namespace has one too. The group ends with the container behind the Asset property.
            c.Register<IAssetsCommands, AssetsCommands>();
            c.Register<IServerAssetsCommands, ServerAssetsCommands>();
            c.Register<IContentGroupsCommands, ContentGroupsCommands>();
            c.Register<Pelberia.Api.Commands.Assets.IAnglesCommands, Pelberia.Client.Web.Assets.AnglesCommands>();
            c.Register<IEntityFilesCommands, EntityFilesCommands>();
            c.Register<IAssetsCommandsContainer, AssetsCommandsContainer>();

            // Tagging area, backing the Tagging property.
            c.Register<IEventTagsCommands, EventTagsCommands>();
            c.Register<ITaggingCommandsContainer, TaggingCommandsContainer>();

            // Scraped data commands are generic over the scraped type and the platform type, and
            // each closed pair has its own implementation class. For example, a scraped baseball
            // Game paired with BaseballGame maps to BaseballGameScrapedDataCommands.
            c.Register<IScrapedDataCommands<LanvaLix.Scraped.Baseball.Player, LanvaLix.Sport.BaseballPlayer>, BaseballPlayerScrapedDataCommands>();
            c.Register<IScrapedDataCommands<LanvaLix.Scraped.Softball.Player, LanvaLix.Sport.BaseballPlayer>, SoftballPlayerScrapedDataCommands>();
            c.Register<IScrapedDataCommands<LanvaLix.Scraped.Baseball.Game, LanvaLix.Sport.Baseball.BaseballGame>, BaseballGameScrapedDataCommands>();
            c.Register<IScrapedDataCommands<LanvaLix.Scraped.Baseball.GamePlayer, LanvaLix.Sport.GamePlayer<LanvaLix.Sport.BaseballPlayer>>, BaseballGamePlayersScrapedDataCommands>();
            c.Register<IRulesCommands, RulesCommands>();
            c.Register<IEntityEndpointsCommands, EntityEndpointsCommands>();
            c.Register<IScrapingAgentCommands, ScrapingAgentCommands>();
            c.Register<IScrapingRequestCommands, ScrapingRequestCommands>();
            c.Register<Pelberia.Api.Commands.Scraped.IBaseballBoxscoreCommands, Pelberia.Client.Web.Scraped.BaseballBoxscoreCommands>();
            // The Scraped property is resolved from this registration.
            c.Register<IScrapedCommandsContainer, ScrapedCommandsContainer>();

            c.Register<ILoggerReportCommands, LoggerReportCommands>();
            c.Register<IEncoderFilesCommands, EncoderFilesCommands>();
            c.Register<ILoggerTrackingCommands, LoggerTrackingCommands>();
            c.Register<IBaseballLoggerTrackingCommands, BaseballLoggerTrackingCommands>();

            // Notification area. Enqueue commands exist per sport, each behind its own interface,
            // for baseball, softball and basketball.
            c.Register<INotificationConfigCommands, NotificationConfigCommands>();
            c.Register<INotificationQueueCommands, NotificationQueueCommands>();
            c.Register<INotificationAuditCommands, NotificationAuditCommands>();
            c.Register<INotificationScheduleCommands, NotificationScheduleCommands>();
            c.Register<INotificationBaseballEnqueueCommands, BaseballEnqueueCommands>();
            c.Register<INotificationSoftballEnqueueCommands, SoftballEnqueueCommands>();
            c.Register<INotificationBasketballEnqueueCommands, BasketballEnqueueCommands>();
            // The Notification property is resolved from this registration.
            c.Register<INotificationCommandsContainer, NotificationCommandsContainer>();

            c.Register<IConferenceScheduleCommands, ConferenceScheduleCommands>();
            c.Register<IStalledUploadNotificationCommands, StalledUploadNotificationCommands>();

            // Ticketing area: ticket, group and template commands, then the container behind the
            // Ticketing property.
            c.Register<ITicketingTicketCommands, TicketingTicketCommands>();
            c.Register<ITicketingGroupCommands, TicketingGroupCommands>();
            c.Register<ITicketingTemplateCommands, TicketingTemplateCommands>();
            c.Register<ITicketingCommandsContainer, TicketingCommandsContainer>();

            // Video analysis area. Its container registration sits between the job and event
            // commands, and the VideoAnalysis property is resolved from it.
            c.Register<IVideoAnalysisJobCommands, VideoAnalysisJobCommands>();
            c.Register<IVideoAnalysisCommandsContainer, VideoAnalysisCommandsContainer>();
            c.Register<IVideoAnalysisEventsCommands, VideoAnalysisEventsCommands>();
            c.Register<IVideoAnalysisAnnotationCommands, VideoAnalysisAnnotationCommands>();

            c.Register<IPushRegistrationCommands, PushRegistrationCommands>();
            // The Mobile property is resolved from this registration.
            c.Register<IMobileCommandsContainer, MobileCommandsContainer>();
            c.Register<IBasketballGamePipelineCommands, BasketballGamePipelineCommands>();
            c.Register<IOperationsAnnotationsCommands, OperationsAnnotationsCommands>();

            c.Register<IViewFileUploadCommands, ViewFileUploadCommands>();
            c.Register<IUploadJobsCommands, UploadJobsCommands>();
            c.Register<IGameUtilsCommands, GameUtilsCommands>();
            c.Register<IBasketballAutoIngestCommands, BasketballAutoIngestCommands>();
            c.Register<IWebDataImporterCommands, WebDataImporterCommands>();
            c.Register<IBaseballGameDataCommands, BaseballGameDataCommands>();
            c.Register<ISoftballGameDataCommands, SoftballGameDataCommands>();

            c.Register<IMergePlayerCommands, MergePlayerCommands>();

            // Resolves start only after the last registration. Moving one above a registration it
            // needs would resolve against an incomplete container.
            Sport = c.Resolve<ISportCommandsContainer>();
            Basketball = c.Resolve<IBasketballCommandsContainer>();
            // Baseball and Softball come from the same generic container interface, told apart
            // only by the closed type arguments.
            Baseball = c.Resolve<IBaseballCommandsContainer<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.Baseball.BaseballGame, LanvaLix.Sport.BaseballGamePlayer, LanvaLix.Sport.BaseballTeamRoster, BaseballEventEntity>>();
            Softball = c.Resolve<IBaseballCommandsContainer<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.Baseball.SoftballGame, LanvaLix.Sport.SoftballGamePlayer, LanvaLix.Sport.SoftballTeamRoster, SoftballEventEntity>>();
            Security = c.Resolve<ISecurityCommandsContainer>();
            Editor = c.Resolve<IEditorCommandsContainer>();
            Encode = c.Resolve<IEncodeCommandsContainer>();
            // Kept for the session methods below, and resolved separately from the Security
            // container.
            this.sessions = c.Resolve<ISessionCommands>();
            // This comes from the single IUserStore registration the command types are mapped
            // with. Login, SetAccessToken, Logout and the constructor's userToken write the token
            // here.
            this.userStore = c.Resolve<IUserStore>();
            Operations = c.Resolve<IOperationsCommandsContainer>();
            OperationsLegacy = c.Resolve<IOperationsLegacyCommandsContainer>();
            Config = c.Resolve<IConfigCommandsContainer>();
            Asset = c.Resolve<IAssetsCommandsContainer>();
            Mobile = c.Resolve<IMobileCommandsContainer>();
            Scraped = c.Resolve<IScrapedCommandsContainer>();
            // Held for CancelPendingRequests, Get<T> and Dispose.
            this.webApiClient = c.Resolve<IWebApiClient>();
            // Captured from the final settings, whether they were defaulted from baseAddress or
            // supplied. Get<T> prefixes every route with it.
            this.baseballBaseAddress = settings.BaseballBaseAddress;

            Tagging = c.Resolve<ITaggingCommandsContainer>();
            Notification = c.Resolve<INotificationCommandsContainer>();
            Ticketing = c.Resolve<ITicketingCommandsContainer>();
            VideoAnalysis = c.Resolve<IVideoAnalysisCommandsContainer>();
            // A null or empty token leaves the store as it was, so a supplied store keeps any
            // token it already holds. A non-empty token overwrites it.
            if (!String.IsNullOrEmpty(userToken))
            {
                this.userStore.UserToken = userToken;
            }
        }

        /// <summary>
        /// Delegates to the session commands and returns their result. The token is stored only
        /// when Success is true, so a failed login leaves any earlier token, and its session, in
        /// place.
        /// </summary>
        public async Task<LoginResult> Login(String userName, String password, LanvaLix.SynergySite pelberiaSite)
        {
            // ConfigureAwait(false) lets the continuation that writes the token run without the
            // caller's synchronization context.
            LoginResult result = await sessions.Login(userName, password, pelberiaSite).ConfigureAwait(false);
            if (result.Success)
            {
                // Only the token string is kept. The rest of AccessToken stays with the returned
                // result.
                this.userStore.UserToken = result.AccessToken.Token;
            }
            return result;
        }

        /// <summary>
        /// Writes straight into the user store, with no server call or check. Null and empty values
        /// are stored as given, unlike the constructor's userToken, which skips them.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            this.userStore.UserToken = accessToken;
        }

        /// <summary>
        /// Sends the current token to the session logout, then clears it.
        /// </summary>
        public async Task Logout()
        {
            // If this call throws, the next line is skipped and the token stays in the store.
            await sessions.Logout(this.userStore.UserToken);
            this.userStore.UserToken = null;
        }

        /// <summary>
        /// A pure pass-through: the result is not stored, so a returned AccessToken becomes the
        /// user token only if the caller passes it to SetAccessToken.
        /// </summary>
        public Task<AccessToken> VerifyCode(VerifyCode code)
        {
            return sessions.VerifyCode(code);
        }

        /// <summary>
        /// A pass-through that returns only a Boolean. Unlike Login, it never writes the user
        /// store.
        /// </summary>
        public Task<Boolean> Authenticate(LoginRequest login)
        {
            return sessions.Authenticate(login);
        }

        /// <summary>
        /// A pass-through that reads access state. Nothing in this class changes on its result.
        /// </summary>
        public Task<SessionAccess> CheckAccess()
        {
            return sessions.CheckAccess();
        }

        /// <summary>
        /// A pass-through that takes no arguments here. Nothing in this class changes on its
        /// result.
        /// </summary>
        public Task<bool> SendCodeToEmail()
        {
            return sessions.SendCodeToEmail();
        }

        /// <summary>
        /// Forwards to the web API client held in the field. That client decides which in-flight
        /// requests the cancel covers.
        /// </summary>
        public void CancelPendingRequests()
        {
            webApiClient.CancelPendingRequests();
        }

        /// <summary>
        /// The route is taken under the baseball base address, as the baseball commands' paths are.
        /// </summary>
        public Task<LanvaLix.Response<T>> Get<T>(string route, CancellationToken cancellationToken = default)
        {
            // Builds the address by plain interpolation: base "B" and route "games/7" give
            // "B/games/7". No slash trimming is done, so a base ending in "/" or a route starting
            // with "/" gives a double slash. The one-argument Uri constructor needs an absolute
            // URI, so a null or relative base address throws UriFormatException before any
            // request. The type argument is wrapped, so Get<Game> asks for a
            // LanvaLix.Response<Game>.
            return webApiClient.Get<LanvaLix.Response<T>>(new Uri($"{baseballBaseAddress}/{route}"), cancellationToken);
        }

        /// <summary>
        /// Set once in the constructor from settings, and used only by Get&lt;T&gt;.
        /// </summary>
        private readonly string baseballBaseAddress;

        /// <summary>
        /// Each area property is get-only and assigned once in the constructor, so it never changes
        /// for the life of this client.
        /// </summary>
        public ISportCommandsContainer Sport { get; }

        public IBasketballCommandsContainer Basketball { get; }

        /// <summary>
        /// Baseball and Softball are the same generic container interface with different type
        /// arguments, one per sport.
        /// </summary>
        public IBaseballCommandsContainer<LanvaLix.Sport.BaseballPlayer, LanvaLix.Sport.Baseball.BaseballGame, LanvaLix.Sport.BaseballGamePlayer, LanvaLix.Sport.BaseballTeamRoster, BaseballEventEntity> Baseball { get; }

        public IBaseballCommandsContainer<LanvaLix.Sport.SoftballPlayer, LanvaLix.Sport.Baseball.SoftballGame, LanvaLix.Sport.SoftballGamePlayer, LanvaLix.Sport.SoftballTeamRoster, SoftballEventEntity> Softball { get; }

        public ISecurityCommandsContainer Security { get; }

        public IEditorCommandsContainer Editor { get; }

        public IOperationsCommandsContainer Operations { get; }

        public IOperationsLegacyCommandsContainer OperationsLegacy { get; }

        public IEncodeCommandsContainer Encode { get; }

        public IConfigCommandsContainer Config { get; }

        public IAssetsCommandsContainer Asset { get; }

        public IMobileCommandsContainer Mobile { get; }

        public IScrapedCommandsContainer Scraped { get; }
        
        public ITaggingCommandsContainer Tagging { get; }

        public INotificationCommandsContainer Notification { get; }

        public ITicketingCommandsContainer Ticketing { get; }

        public IVideoAnalysisCommandsContainer VideoAnalysis { get; }

        /// <summary>
        /// Used by Login, Logout and the code and access methods. It is not exposed.
        /// </summary>
        private readonly ISessionCommands sessions;

        /// <summary>
        /// Holds the current user token. It is the only state the session methods of this class
        /// change.
        /// </summary>
        private readonly IUserStore userStore;

        /// <summary>
        /// Owned by this client and disposed by Dispose.
        /// </summary>
        private readonly IWebApiClient webApiClient;

        /// <summary>
        /// Disposes only the web API client. The area containers stay reachable through their
        /// properties, but any of them that send through this client would then be using a disposed
        /// one.
        /// </summary>
        public void Dispose()
        {
            webApiClient.Dispose();
        }

    }
}
