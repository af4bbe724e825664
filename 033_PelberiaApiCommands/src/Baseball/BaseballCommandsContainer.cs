/*
 * Gathers every baseball command group into one generic holder. The constructor receives each
 * dependency and stores it in a matching get-only property, and nothing else runs, so the
 * container has no logic of its own and no mutable shared state. The five type parameters fix
 * which player, game, game-player, roster and event-entity types the typed groups work with. A
 * single closed instance therefore binds all of those groups to the same model types. Callers then
 * reach each group through its property.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

using System.Net.Http;

namespace Pelberia.Api.Commands.Baseball
{
    /// <summary>
    /// The constraints link the type parameters: TGamePlayer must derive from
    /// BatballGamePlayer&lt;TPlayer&gt; and TTeamRoster from BatballTeamRoster&lt;TPlayer&gt;. So
    /// choosing a player type P requires a game-player type built on BatballGamePlayer&lt;P&gt; and
    /// a roster type built on BatballTeamRoster&lt;P&gt;, and a mismatch fails at compile time.
    /// </summary>
    public class BaseballCommandsContainer<TPlayer, TGame, TGamePlayer, TTeamRoster, TEventEntity>
        : IBaseballCommandsContainer<TPlayer, TGame, TGamePlayer, TTeamRoster, TEventEntity>
         where TPlayer : BatballPlayer
         where TGame : BatballGame
         where TGamePlayer : BatballGamePlayer<TPlayer>
         where TTeamRoster : BatballTeamRoster<TPlayer>
         where TEventEntity : BatballEventEntity
    {
        /// <summary>
        /// Each parameter maps to exactly one property. No argument is validated, so a null
        /// argument leaves its property null and the error appears only when a caller uses that
        /// group.
        /// </summary>
        public BaseballCommandsContainer(
            IBaseballEventsCommands eventsCommands,
            IBaseballConsolidatedEventsCommands<TEventEntity> consolidatedEventsCommands,
            IBaseballGamePlayersCommands<TPlayer, TGamePlayer> baseballGamePlayersCommands,
            IDeprecatedPlayersCommands<TPlayer> deprecatedPlayersCommands,
            IBaseballGameUmpiresCommands baseballGameUmpiresCommands,
            IBaseballTeamRostersCommands<TPlayer, TTeamRoster> baseballTeamRostersCommands,
            IPitchReportCommands<TEventEntity> pitchReportCommands,
            IPitchGameReportsCommands<TGame> pitchGameReportsCommands,
            IEventReportsCommands eventReportsCommands,
            IMultiSessionReportsCommands multiSessionReportsCommands,
            IMultiGameReportsCommands multiGameReportsCommands,
            IEventGameReportsCommands<TGame> eventGameReportsCommands,
            IGameReportsCommands<TGame> gameReportsCommands,
            IEventBatterReportsCommands<TPlayer> eventBatterReportsCommands,
            IPracticeEventBatterReportsCommands<TPlayer> practiceEventBatterReportsCommands,
            IEventPitcherReportsCommands<TPlayer> eventPitcherReportsCommands,
            IPracticeEventPitcherReportsCommands<TPlayer> practiceEventPitcherReportsCommands,
            IEventBaseRunnerReportsCommands<TPlayer> eventBaseRunnerReportsCommands,
            IPracticeEventBaseRunnerReportsCommands<TPlayer> practiceEventBaseRunnerReportsCommands,
            IEventFielderReportsCommands<TPlayer> eventFielderReportsCommands,
            IPracticeEventFielderReportsCommands<TPlayer> practiceEventFielderReportsCommands,
            IEventCatcherReportsCommands<TPlayer> eventCatcherReportsCommands,
            IPracticeEventCatcherReportsCommands<TPlayer> practiceEventCatcherReportsCommands,
            IBaseballAnnotationsCommands annotations,
            IBaseballTeamLoggerTemporalEventAnnotationsCommands tLTemporalEventAnnotationsCommands,
            IEventAssetsCommands eventsAssetsCommands,
            IBaseballBoxscoreCommands boxscoreCommands,
            IHistoricalPlayerDataReportsCommands historicalPlayerDataCommands,
            IBaseRunningReportCommands baseRunningReportCommands,
            IBaseRunningPlaylistCommands<TEventEntity> baseRunningPlaylistCommands,
            IBipReportCommands bipReportCommands,
            IBipPlaylistCommands<TEventEntity> bipPlaylistCommands,
            IBuntsReportCommands buntsReportCommands,
            IBuntsPlaylistCommands<TEventEntity> buntsPlaylistCommands,
            IFieldingReportCommands fieldingReportCommands,
            IFieldingPlaylistCommands<TEventEntity> fieldingPlaylistCommands,
            IHittingReportCommands hittingReportCommands,
            IHittingPlaylistCommands<TEventEntity> hittingPlaylistCommands,
            IPitchingReportCommands pitchingReportCommands,
            IPitchingPlaylistCommands<TEventEntity> pitchingPlaylistCommands,
            IThrowingReportCommands throwingReportCommands,
            IThrowingPlaylistCommands<TEventEntity> throwingPlaylistCommands,
            IEventBoxScoreReportCommands eventBoxScoreReportCommands,
            IPracticeEventBoxScoreReportCommands practiceEventBoxScoreReportCommands,
            IEventBoxScorePlaylistCommands<TEventEntity> eventBoxScorePlaylistCommands,
            IPitchCountPlaylistCommands<TEventEntity> pitchCountPlaylistCommands,
            IPitchCountReportCommands pitchCountReportCommands,
            IPickoffCountPlaylistCommands<TEventEntity> pickoffCountPlaylistCommands,
            IPickoffCountReportCommands pickoffCountReportCommands,
            IPitchBoxScoreReportCommands pitchBoxScoreReportCommands,
            IPitchBoxScorePlaylistCommands<TEventEntity> pitchBoxScorePlaylistCommands,
            IPitchLimitReportCommands pitchLimitReportCommands,
            IPitchSummaryReportCommands pitchSummaryReportCommands,
            IPitchSummaryPlaylistCommands<TEventEntity> pitchSummaryPlaylistCommands,
            IPlateAppearancePlaylistCommands<TEventEntity> plateAppearancePlaylistCommands,
            IPlateAppearanceReportCommands plateAppearanceReportCommands,
            IPlateDisciplineReportCommands plateDisciplineReportCommands,
            IPlateDisciplinePlaylistCommands<TEventEntity> plateDisciplinePlaylistCommands,
            IBaseballSearchCommands baseballSearchCommands,
            ILoggerFeedbackCommands loggerFeedback,
            IBaseballPlayByPlayCommands playByPlayCommands,
            ITranslationCommands translationCommands,
            IPracticeSessionCommands practiceSessionCommands,
            IPracticeSessionPlayerCommands practiceSessionPlayerCommands,
            IPracticeEventCommands practiceEventCommands,
            ITrainingWorkoutLabelCommands trainingWorkoutLabelCommands,
            ITrainingWorkoutGroupCommands trainingWorkoutGroupCommands,
            IPracticeEventAssetsCommands practiceEventAssetsCommands,
            IMergePlayerCommands mergePlayerCommands,
            ISharedGameCommands sharedGameCommands,
            ISharedPracticeSessionCommands sharedPracticeSessionCommands,
            ISharedVideoCommands sharedVideoCommands,
            IPlayersCommands playersCommands,
            ITeamsCommands teamsCommands,
            IAnglesCommands anglesCommands)
        {
            // Assignment order does not follow the property declarations; for example,
            // ConsolidatedEvents is set second but declared further down. Every assignment is
            // independent, so the order has no effect.
            Events = eventsCommands;
            ConsolidatedEvents = consolidatedEventsCommands;
            // Game players and team rosters are both typed by TPlayer, so rosters and game-player
            // results carry the same player model.
            GamePlayers = baseballGamePlayersCommands;
            DeprecatedPlayers = deprecatedPlayersCommands;
            GameUmpires = baseballGameUmpiresCommands;
            TeamRosters = baseballTeamRostersCommands;
            // PitchReport and ConsolidatedEvents are typed by TEventEntity. The report groups from
            // EventReports through GameReports are either non-generic or typed by TGame.
            PitchReport = pitchReportCommands;
            PitchGameReports = pitchGameReportsCommands;
            EventReports = eventReportsCommands;
            MultiSessionReports = multiSessionReportsCommands;
            MultiGameReports = multiGameReportsCommands;
            EventGameReports = eventGameReportsCommands;
            GameReports = gameReportsCommands;
            // Batter, pitcher, base-runner, fielder and catcher reports each come as an event and
            // a practice-event pair, both typed by TPlayer. The two sides of a pair are separate
            // objects, so replacing one does not affect the other.
            EventBatterReports = eventBatterReportsCommands;
            PracticeEventBatterReports = practiceEventBatterReportsCommands;
            EventPitcherReports = eventPitcherReportsCommands;
            PracticeEventPitcherReports = practiceEventPitcherReportsCommands;
            EventBaseRunnerReports = eventBaseRunnerReportsCommands;
            PracticeEventBaseRunnerReports = practiceEventBaseRunnerReportsCommands;
            EventFielderReports = eventFielderReportsCommands;
            PracticeEventFielderReports = practiceEventFielderReportsCommands;
            EventCatcherReports = eventCatcherReportsCommands;
            PracticeEventCatcherReports = practiceEventCatcherReportsCommands;
            Annotations = annotations;
            TLTemporalEventAnnotations = tLTemporalEventAnnotationsCommands;
            EventsAssets = eventsAssetsCommands;
            Boxscores = boxscoreCommands;
            HistoricalPlayerData = historicalPlayerDataCommands;
            // From here, report and playlist groups mostly come in pairs: the report side is
            // non-generic and the playlist side is typed by TEventEntity. In the base-running
            // pair, for example, GenerateReport returns List<BaseRunningReportResult> and
            // GeneratePlaylist returns PagedResponse<TEventEntity>.
            BaseRunningReport = baseRunningReportCommands;
            BaseRunningPlaylist = baseRunningPlaylistCommands;
            BipReport = bipReportCommands;
            BipPlaylist = bipPlaylistCommands;
            BuntsReport = buntsReportCommands;
            BuntsPlaylist = buntsPlaylistCommands;
            FieldingReport = fieldingReportCommands;
            FieldingPlaylist = fieldingPlaylistCommands;
            HittingReport = hittingReportCommands;
            HittingPlaylist = hittingPlaylistCommands;
            PitchingReport = pitchingReportCommands;
            PitchingPlaylist = pitchingPlaylistCommands;
            ThrowingReport = throwingReportCommands;
            ThrowingPlaylist = throwingPlaylistCommands;
            // Box-score reports have event and practice-event forms, but the box-score playlist is
            // a single group typed by TEventEntity.
            EventBoxScoreReport = eventBoxScoreReportCommands;
            PracticeEventBoxScoreReport = practiceEventBoxScoreReportCommands;
            EventBoxScorePlaylist = eventBoxScorePlaylistCommands;
            PitchCountPlaylist = pitchCountPlaylistCommands;
            PitchCountReport = pitchCountReportCommands;
            PickoffCountPlaylist = pickoffCountPlaylistCommands;
            PickoffCountReport = pickoffCountReportCommands;
            PitchBoxScoreReport = pitchBoxScoreReportCommands;
            PitchBoxScorePlaylist = pitchBoxScorePlaylistCommands;
            // PitchLimitReport has no playlist counterpart among the injected groups.
            PitchLimitReport = pitchLimitReportCommands;
            PitchSummaryReport = pitchSummaryReportCommands;
            PitchSummaryPlaylist = pitchSummaryPlaylistCommands;
            PlateAppearancePlaylist = plateAppearancePlaylistCommands;
            PlateAppearanceReport = plateAppearanceReportCommands;
            PlateDisciplineReport = plateDisciplineReportCommands;
            PlateDisciplinePlaylist = plateDisciplinePlaylistCommands;
            // Search, LoggerFeedback, PlayByPlays and Translations are non-generic groups,
            // unaffected by the container's type arguments.
            Search = baseballSearchCommands;
            LoggerFeedback = loggerFeedback;
            PlayByPlays = playByPlayCommands;
            Translations = translationCommands;
            // Practice sessions, their players and events, training workout labels and groups, and
            // practice-event assets are each stored as a separate group, alongside the game-side
            // Events and EventsAssets.
            PracticeSessions = practiceSessionCommands;
            PracticeSessionPlayers = practiceSessionPlayerCommands;
            PracticeEvents = practiceEventCommands;
            TrainingWorkoutLabels = trainingWorkoutLabelCommands;
            TrainingWorkoutGroups = trainingWorkoutGroupCommands;
            PracticeEventAssets = practiceEventAssetsCommands;
            // Unlike the other properties, this one keeps the Commands suffix, so callers write
            // container.MergePlayerCommands.
            MergePlayerCommands = mergePlayerCommands;
            // Shared games, shared practice sessions and shared videos are three separate groups.
            SharedGames = sharedGameCommands;
            SharedPracticeSessions = sharedPracticeSessionCommands;
            SharedVideos = sharedVideoCommands;
            Players = playersCommands;
            Teams = teamsCommands;
            Angles = anglesCommands;
        }

        /// <summary>
        /// Every property here is a get-only auto-property, assignable only in the constructor, so
        /// the container's groups cannot change after construction.
        /// </summary>
        public IBaseballEventsCommands Events { get; }
        /// <summary>
        /// This is the only member typed by TGamePlayer; likewise, TTeamRoster appears only on
        /// TeamRosters below.
        /// </summary>
        public IBaseballGamePlayersCommands<TPlayer, TGamePlayer> GamePlayers { get; }
        public IDeprecatedPlayersCommands<TPlayer> DeprecatedPlayers { get; }
        public IBaseballGameUmpiresCommands GameUmpires { get; }
        public IBaseballTeamRostersCommands<TPlayer, TTeamRoster> TeamRosters { get; }
        public IPitchReportCommands<TEventEntity> PitchReport { get; }
        /// <summary>
        /// PitchGameReports, EventGameReports and GameReports are the three groups typed by TGame.
        /// </summary>
        public IPitchGameReportsCommands<TGame> PitchGameReports { get; }
        public IEventReportsCommands EventReports { get; }
        public IMultiSessionReportsCommands MultiSessionReports { get; }
        public IMultiGameReportsCommands MultiGameReports { get; }
        public IEventGameReportsCommands<TGame> EventGameReports { get; }
        public IGameReportsCommands<TGame> GameReports { get; }
        public IEventBatterReportsCommands<TPlayer> EventBatterReports { get; }
        public IPracticeEventBatterReportsCommands<TPlayer> PracticeEventBatterReports { get; }
        public IEventPitcherReportsCommands<TPlayer> EventPitcherReports { get; }
        public IPracticeEventPitcherReportsCommands<TPlayer> PracticeEventPitcherReports { get; }
        public IEventBaseRunnerReportsCommands<TPlayer> EventBaseRunnerReports { get; }
        public IPracticeEventBaseRunnerReportsCommands<TPlayer> PracticeEventBaseRunnerReports { get; }
        public IEventFielderReportsCommands<TPlayer> EventFielderReports { get; }
        public IPracticeEventFielderReportsCommands<TPlayer> PracticeEventFielderReports { get; }
        public IEventCatcherReportsCommands<TPlayer> EventCatcherReports { get; }
        public IPracticeEventCatcherReportsCommands<TPlayer> PracticeEventCatcherReports { get; }
        public IBaseballAnnotationsCommands Annotations { get; }
        public IBaseballTeamLoggerTemporalEventAnnotationsCommands TLTemporalEventAnnotations { get; }
        public IEventAssetsCommands EventsAssets { get; }
        /// <summary>
        /// Typed by TEventEntity, the same type the playlist groups page through, so consolidated
        /// events and playlist results use one model type.
        /// </summary>
        public IBaseballConsolidatedEventsCommands<TEventEntity> ConsolidatedEvents { get; }
        public IBaseballBoxscoreCommands Boxscores { get; }
        public IHistoricalPlayerDataReportsCommands HistoricalPlayerData { get; }
        public IBaseRunningReportCommands BaseRunningReport { get; }
        public IBaseRunningPlaylistCommands<TEventEntity> BaseRunningPlaylist { get; }
        public IBipReportCommands BipReport { get; }
        public IBipPlaylistCommands<TEventEntity> BipPlaylist { get; }
        public IBuntsReportCommands BuntsReport { get; }
        public IBuntsPlaylistCommands<TEventEntity> BuntsPlaylist { get; }
        public IFieldingReportCommands FieldingReport { get; }
        public IFieldingPlaylistCommands<TEventEntity> FieldingPlaylist { get; }
        public IHittingReportCommands HittingReport { get; }
        public IHittingPlaylistCommands<TEventEntity> HittingPlaylist { get; }
        public IPitchingReportCommands PitchingReport { get; }
        public IPitchingPlaylistCommands<TEventEntity> PitchingPlaylist { get; }
        public IThrowingReportCommands ThrowingReport { get; }
        public IThrowingPlaylistCommands<TEventEntity> ThrowingPlaylist { get; }
        public IEventBoxScoreReportCommands EventBoxScoreReport { get; }
        /// <summary>
        /// Among the report and playlist groups, box score is the only one with a practice-event
        /// report variant.
        /// </summary>
        public IPracticeEventBoxScoreReportCommands PracticeEventBoxScoreReport { get; }
        public IEventBoxScorePlaylistCommands<TEventEntity> EventBoxScorePlaylist { get; }
        public IPitchCountPlaylistCommands<TEventEntity> PitchCountPlaylist { get; }
        public IPitchCountReportCommands PitchCountReport { get; }
        public IPickoffCountPlaylistCommands<TEventEntity> PickoffCountPlaylist { get; }
        public IPickoffCountReportCommands PickoffCountReport { get; }
        public IPitchBoxScoreReportCommands PitchBoxScoreReport { get; }
        public IPitchBoxScorePlaylistCommands<TEventEntity> PitchBoxScorePlaylist { get; }
        public IPitchLimitReportCommands PitchLimitReport { get; }
        public IPitchSummaryReportCommands PitchSummaryReport { get; }
        public IPitchSummaryPlaylistCommands<TEventEntity> PitchSummaryPlaylist { get; }
        public IPlateAppearancePlaylistCommands<TEventEntity> PlateAppearancePlaylist { get; }
        public IPlateAppearanceReportCommands PlateAppearanceReport { get; }
        public IPlateDisciplineReportCommands PlateDisciplineReport { get; }
        public IPlateDisciplinePlaylistCommands<TEventEntity> PlateDisciplinePlaylist { get; }
        public IBaseballSearchCommands Search { get; }
        public ILoggerFeedbackCommands LoggerFeedback { get; }
        public IBaseballPlayByPlayCommands PlayByPlays { get; }
        public ITranslationCommands Translations { get; }
        public IPracticeSessionCommands PracticeSessions { get; }
        public IPracticeSessionPlayerCommands PracticeSessionPlayers { get; }
        public IPracticeEventCommands PracticeEvents { get; }
        public ITrainingWorkoutLabelCommands TrainingWorkoutLabels { get; }
        public ITrainingWorkoutGroupCommands TrainingWorkoutGroups { get; }
        public IPracticeEventAssetsCommands PracticeEventAssets { get; }
        public IMergePlayerCommands MergePlayerCommands { get; }
        public ISharedGameCommands SharedGames { get; }
        public ISharedPracticeSessionCommands SharedPracticeSessions { get; }
        public ISharedVideoCommands SharedVideos { get; }
        public IPlayersCommands Players { get; }
        public ITeamsCommands Teams { get; }
        /// <summary>
        /// Inside this namespace, the unqualified IAnglesCommands binds to the Baseball interface,
        /// whose method is GetList. It does not bind to the Assets interface, whose method is
        /// GetListAsync.
        /// </summary>
        public IAnglesCommands Angles { get; }
    }
}
