/*
 * Defines the log-category names, the property-key strings and the fixed values for the
 * filter-action key, all as const strings nested in the partial Keys class whose other parts hold
 * activity names and action-context values. Property keys are dotted lower-case paths grouped by a
 * leading segment such as "os.", "user." or "view.". As with any const, a changed value reaches
 * other assemblies only after they are rebuilt.
 */
namespace Pelberia.Infrastructure.Telemetry
{
    /// <summary>
    /// String constants for analytics activity names, log categories, and property keys.
    /// Centralizes the vocabulary of analytics events so callers reference the same strings
    /// rather than scattering literals across the codebase.
    /// </summary>
    public static partial class Keys
    {
        public static class Logs
        {
            /// <summary>
            /// All three category names use the "app." prefix, yet none equals an Activities.App
            /// value or a Properties key, so the full string is what distinguishes them.
            /// </summary>
            public static class App
            {
                public const string System = "app.system";
                public const string User = "app.user";
                public const string Analytics = "app.analytics";
            }
        }

        /// <summary>
        /// Naming inside the keys is mixed: some use snake_case ("activity.duration_ms",
        /// "app.machine_id") and others camelCase ("system.videoCacheGb",
        /// "view.game.isCreatedFromFile"), so copy the exact string rather than deriving it from
        /// the field name.
        /// </summary>
        public static class Properties
        {
            // Activity meta
            public const string ActivityName = "activity.name";
            public const string ActivityFeature = "activity.feature";
            /// <summary>
            /// The "_ms" suffix names milliseconds only in the key string; nothing here checks the
            /// unit of whatever value is stored under it.
            /// </summary>
            public const string ActivityDurationMs = "activity.duration_ms";

            // System context
            public const string OsType = "os.type";
            public const string OsName = "os.name";
            public const string OsVersion = "os.version";
            public const string AppVersion = "app.version";
            public const string HostArch = "host.arch";
            public const string AppEnvironment = "app.environment";
            public const string AppMachineId = "app.machine_id";
            public const string AppScreenResolution = "app.screen.resolution";
            public const string AppScreenRenderScale = "app.screen.render_scale";
            public const string AppInstallType = "app.install_type";
            public const string AppOffline = "app.offline";
            /// <summary>
            /// These two sit in the system group but begin with "system.", not "os." or "app."; the
            /// "Gb" suffix is part of the key string.
            /// </summary>
            public const string SystemVideoCacheGb = "system.videoCacheGb";
            public const string SystemFreeDiskGb = "system.freeDiskGb";

            // User / org chain
            public const string UserId = "user.id";
            /// <summary>
            /// User keys come in name/id pairs per level, league, conference, division and team,
            /// and the view group repeats the same levels under "view.", e.g. UserTeamId is
            /// "user.team.id" and ViewTeamId is "view.team.id".
            /// </summary>
            public const string UserLeagueName = "user.league.name";
            public const string UserLeagueId = "user.league.id";
            public const string UserConferenceName = "user.conference.name";
            public const string UserConferenceId = "user.conference.id";
            public const string UserDivisionName = "user.division.name";
            public const string UserDivisionId = "user.division.id";
            public const string UserTeamName = "user.team.name";
            public const string UserTeamId = "user.team.id";
            public const string UserSportDefault = "user.sport.default";
            public const string UserSportCurrent = "user.sport.current";

            // View context
            public const string ViewArea = "view.area";
            public const string ViewDetails = "view.details";
            public const string ViewScoutingType = "view.scouting.type";
            public const string ViewExpression = "view.expression";
            public const string ViewDataSource = "view.data.source";
            public const string ViewLeagueName = "view.league.name";
            public const string ViewLeagueId = "view.league.id";
            public const string ViewConferenceName = "view.conference.name";
            public const string ViewConferenceId = "view.conference.id";
            public const string ViewDivisionName = "view.division.name";
            public const string ViewDivisionId = "view.division.id";
            public const string ViewSeasonName = "view.season.name";
            public const string ViewSeasonId = "view.season.id";
            public const string ViewTeamName = "view.team.name";
            public const string ViewTeamId = "view.team.id";
            /// <summary>
            /// Home and away add a fourth segment, e.g. "view.team.home.id", so they stay distinct
            /// from the plain "view.team.id" key.
            /// </summary>
            public const string ViewTeamHomeName = "view.team.home.name";
            public const string ViewTeamHomeId = "view.team.home.id";
            public const string ViewTeamAwayName = "view.team.away.name";
            public const string ViewTeamAwayId = "view.team.away.id";
            public const string ViewSharedStatus = "view.shared.status";

            // Game
            public const string ViewGameId = "view.game.id";
            public const string ViewGameType = "view.game.type";
            public const string ViewGameIsCreatedFromFile = "view.game.isCreatedFromFile";
            /// <summary>
            /// Uses the plural "events" segment, so a prefix match on "view.game.event." (with the
            /// dot) skips it while matching every event-level key below.
            /// </summary>
            public const string ViewGameEventsCount = "view.game.events.count";
            public const string ViewGamePitchCom = "view.game.pitchCom";
            public const string ViewGameHasLabels = "view.game.hasLabels";
            public const string ViewGameGroups = "view.game.groups";
            public const string ViewGameIsLinked = "view.game.isLinked";
            /// <summary>
            /// Event-level keys all read "view.game.event." plus an is/has flag name, e.g.
            /// ViewGameEventHasPitchSpeed is "view.game.event.hasPitchSpeed".
            /// </summary>
            public const string ViewGameEventIsNew = "view.game.event.isNew";
            public const string ViewGameEventHasVideo = "view.game.event.hasVideo";
            public const string ViewGameEventIsAutomaticallyCreated = "view.game.event.isAutomaticallyCreated";
            public const string ViewGameEventHasPitchResult = "view.game.event.hasPitchResult";
            public const string ViewGameEventHasBipResult = "view.game.event.hasBipResult";
            public const string ViewGameEventHasPitchType = "view.game.event.hasPitchType";
            public const string ViewGameEventHasPitchLocation = "view.game.event.hasPitchLocation";
            public const string ViewGameEventHasPitchSpeed = "view.game.event.hasPitchSpeed";
            public const string ViewGameEventHasPickOff = "view.game.event.hasPickOff";
            public const string ViewGameEventHasBaseRunnerData = "view.game.event.hasBaseRunnerData";
            public const string ViewGameEventHasFielders = "view.game.event.hasFielders";
            public const string ViewGameEventHasLandingLocation = "view.game.event.hasLandingLocation";
            public const string ViewGameEventHasBipType = "view.game.event.hasBipType";
            public const string ViewGameEventHasHitQuality = "view.game.event.hasHitQuality";
            public const string ViewGameEventHasFlag = "view.game.event.hasFlag";
            public const string ViewGameEventHasSwingResult = "view.game.event.hasSwingResult";
            public const string ViewGameEventHasIntendedPitchZone = "view.game.event.hasIntendedPitchZone";
            public const string ViewGameEventHasPitchExecution = "view.game.event.hasPitchExecution";

            // Player
            public const string ViewPlayerName = "view.player.name";
            public const string ViewPlayerId = "view.player.id";

            // Action context
            public const string ViewActionContext = "view.action.context";
            public const string ViewActionCount = "view.action.count";

            // Filter
            public const string FilterName = "filter.name";
            public const string FilterAction = "filter.action";

            // Video
            public const string ViewVideoAssetType = "view.video.asset.type";
            public const string ViewVideoPreroll = "view.video.preroll";
            public const string ViewVideoAngleCount = "view.video.angle.count";
            /// <summary>
            /// Sits under "view.selected." rather than "view.video.", so a prefix match on
            /// "view.video." misses it.
            /// </summary>
            public const string ViewSelectedAngles = "view.selected.angles";

            // Search
            public const string ViewSearchPlayerType = "view.search.player.type";
            public const string ViewResultsCount = "view.results.count";
            /// <summary>
            /// "view.results.count" and "view.results.filtered.count" share the "view.results."
            /// prefix but are distinct keys.
            /// </summary>
            public const string ViewFilteredResultsCount = "view.results.filtered.count";
        }

        // Values for Properties.FilterAction
        public static class FilterActionValues
        {
            /// <summary>
            /// Single lower-case words; "edit" here is the same string as SyncActionContext.Edit,
            /// so the value alone does not show which set it came from.
            /// </summary>
            public const string Set = "set";
            public const string Clear = "clear";
            public const string Edit = "edit";
        }
    }
}
