/*
 * Gathers every baseball command set behind one generic interface, so a caller holding one
 * container reaches events, players, rosters, reports, playlists, practice sessions, sharing and
 * search through its getters. The five type parameters fix the player, game, game-player, roster
 * and event-entity types once, and each generic property reuses them. For example, GamePlayers and
 * TeamRosters share TPlayer, and every playlist shares TEventEntity. The interface exposes only
 * getters, so the object behind each property is chosen by the implementing class. Nullable
 * reference annotations are switched off for the whole file.
 */
#nullable disable
using System.Net.Http;

namespace Pelberia.Api.Commands.Baseball;

/// <summary>
/// TGamePlayer must be a BatballGamePlayer and TTeamRoster a BatballTeamRoster of the same TPlayer,
/// so the game-player, roster and player-report sets in one container cannot disagree on the player
/// type.
/// </summary>
public interface IBaseballCommandsContainer<TPlayer, TGame, TGamePlayer, TTeamRoster, TEventEntity>
    where TPlayer : LanvaLix.Sport.BatballPlayer
    where TGame : LanvaLix.Sport.Baseball.BatballGame
    where TGamePlayer : LanvaLix.Sport.BatballGamePlayer<TPlayer>
    where TTeamRoster : LanvaLix.Sport.BatballTeamRoster<TPlayer>
    where TEventEntity : LanvaLix.Baseball.Consolidated.BatballEventEntity
{
    /// <summary>
    /// Events takes no type argument and works on BaseballEntity addressed by Source, while
    /// ConsolidatedEvents is typed by TEventEntity and addresses games by Datasource.
    /// </summary>
    IBaseballEventsCommands Events { get; }
    
    IBaseballConsolidatedEventsCommands<TEventEntity> ConsolidatedEvents { get; }

    IBaseballGamePlayersCommands<TPlayer, TGamePlayer> GamePlayers { get; }

    IDeprecatedPlayersCommands<TPlayer> DeprecatedPlayers { get; }

    IBaseballGameUmpiresCommands GameUmpires { get; }
    
    IBaseballTeamRostersCommands<TPlayer, TTeamRoster> TeamRosters { get; }
    
    // reports
    IPitchReportCommands<TEventEntity> PitchReport { get; }
    /// <summary>
    /// Game-level report sets are typed by TGame, per-player report sets by TPlayer, and
    /// MultiSession, MultiGame and Event reports take no type argument.
    /// </summary>
    IPitchGameReportsCommands<TGame> PitchGameReports { get; }
    IEventReportsCommands EventReports { get; }
    IMultiSessionReportsCommands MultiSessionReports { get; }
    IMultiGameReportsCommands MultiGameReports { get; }
    IEventGameReportsCommands<TGame> EventGameReports { get; }
    IGameReportsCommands<TGame> GameReports { get; }
    IEventBatterReportsCommands<TPlayer> EventBatterReports { get; }
    /// <summary>
    /// Each per-player report set from batter to catcher comes as a pair: an event form and a
    /// practice-event form with the same player type.
    /// </summary>
    IPracticeEventBatterReportsCommands<TPlayer> PracticeEventBatterReports { get; }
    IEventPitcherReportsCommands<TPlayer> EventPitcherReports { get; }
    IPracticeEventPitcherReportsCommands<TPlayer> PracticeEventPitcherReports { get; }
    IEventBaseRunnerReportsCommands<TPlayer> EventBaseRunnerReports { get; }
    IPracticeEventBaseRunnerReportsCommands<TPlayer> PracticeEventBaseRunnerReports { get; }
    IEventFielderReportsCommands<TPlayer> EventFielderReports { get; }
    IPracticeEventFielderReportsCommands<TPlayer> PracticeEventFielderReports { get; }
    IEventCatcherReportsCommands<TPlayer> EventCatcherReports { get; }
    IPracticeEventCatcherReportsCommands<TPlayer> PracticeEventCatcherReports { get; }
    
    IBaseballAnnotationsCommands Annotations { get; }
    IBaseballTeamLoggerTemporalEventAnnotationsCommands TLTemporalEventAnnotations { get; }
    
    IEventAssetsCommands EventsAssets { get; }

    IBaseballBoxscoreCommands Boxscores { get; }
    
    IHistoricalPlayerDataReportsCommands HistoricalPlayerData { get; }

    /// <summary>
    /// From here, most report families come in pairs: a non-generic ...Report set and a ...Playlist
    /// set generic over TEventEntity, so a playlist yields the same event type as
    /// ConsolidatedEvents.
    /// </summary>
    IBaseRunningReportCommands BaseRunningReport { get; }

    IBaseRunningPlaylistCommands<TEventEntity> BaseRunningPlaylist { get; }

    IBipReportCommands BipReport { get; }

    IBipPlaylistCommands<TEventEntity> BipPlaylist { get; }

    IBuntsReportCommands BuntsReport { get; }

    IBuntsPlaylistCommands<TEventEntity> BuntsPlaylist { get; }

    IFieldingReportCommands FieldingReport { get; }

    IFieldingPlaylistCommands<TEventEntity> FieldingPlaylist { get; }

    IHittingReportCommands HittingReport { get; }

    IHittingPlaylistCommands<TEventEntity> HittingPlaylist { get; }

    IPitchingReportCommands PitchingReport { get; }

    IPitchingPlaylistCommands<TEventEntity> PitchingPlaylist { get; }

    IThrowingReportCommands ThrowingReport { get; }

    IThrowingPlaylistCommands<TEventEntity> ThrowingPlaylist { get; }

    IEventBoxScoreReportCommands EventBoxScoreReport { get; }
    
    IPracticeEventBoxScoreReportCommands PracticeEventBoxScoreReport { get; }

    IEventBoxScorePlaylistCommands<TEventEntity> EventBoxScorePlaylist { get; }

    IPitchCountPlaylistCommands<TEventEntity> PitchCountPlaylist { get; }

    IPitchCountReportCommands PitchCountReport { get; }

    IPickoffCountPlaylistCommands<TEventEntity> PickoffCountPlaylist { get; }

    IPickoffCountReportCommands PickoffCountReport { get; }

    IPitchBoxScoreReportCommands PitchBoxScoreReport { get; }

    IPitchBoxScorePlaylistCommands<TEventEntity> PitchBoxScorePlaylist { get; }

    /// <summary>
    /// PitchLimitReport is one of the few report sets here with no matching playlist property.
    /// </summary>
    IPitchLimitReportCommands PitchLimitReport { get; }

    IPitchSummaryReportCommands PitchSummaryReport { get; }

    IPitchSummaryPlaylistCommands<TEventEntity> PitchSummaryPlaylist { get; }

    IPlateAppearancePlaylistCommands<TEventEntity> PlateAppearancePlaylist { get; }

    IPlateAppearanceReportCommands PlateAppearanceReport { get; }

    IPlateDisciplineReportCommands PlateDisciplineReport { get; }

    IPlateDisciplinePlaylistCommands<TEventEntity> PlateDisciplinePlaylist { get; }
    
    IBaseballSearchCommands Search { get; }
    ILoggerFeedbackCommands LoggerFeedback { get; }
    IBaseballPlayByPlayCommands PlayByPlays { get; }
    ITranslationCommands Translations { get; }

    /// <summary>
    /// The practice session, workout and practice asset sets take no type arguments, unlike the
    /// game-side player sets above.
    /// </summary>
    IPracticeSessionCommands PracticeSessions { get; }
    IPracticeSessionPlayerCommands PracticeSessionPlayers { get; }
    IPracticeEventCommands PracticeEvents { get; }
    ITrainingWorkoutLabelCommands TrainingWorkoutLabels { get; }
    ITrainingWorkoutGroupCommands TrainingWorkoutGroups { get; }
    IPracticeEventAssetsCommands PracticeEventAssets { get; }
    
    IMergePlayerCommands MergePlayerCommands { get; }

    /// <summary>
    /// The sharing, players, teams and angles sets are not generic and so are not tied to TPlayer
    /// or TGame.
    /// </summary>
    ISharedGameCommands SharedGames { get; }
    ISharedPracticeSessionCommands SharedPracticeSessions { get; }
    ISharedVideoCommands SharedVideos { get; }
    IPlayersCommands Players { get; }
    ITeamsCommands Teams { get; }
    IAnglesCommands Angles { get; }
}
