/*
 * Maps the Baseball host's entity types, and the Change wrappers that hold their pending edits, to
 * fixed collection names in the shared CollectionNamer registry. All registration happens in the
 * static constructor. The runtime runs that constructor once, before the first use of any static
 * member. Init has an empty body, so calling it is a way to trigger that constructor at a chosen
 * point in startup. It therefore has to be called before anything relies on these names being
 * registered.
 */
using Pelberia.Data.Entities;
using Pelberia.Data.Local.Storage;
using LanvaLix.Local;
using LanvaLix.Payroll;

namespace Pelberia.Baseball.Data.Offline;

internal static class BaseballCollectionNamer
{
    /// <summary>
    /// The runtime runs this body at most once. If any registration throws, the runtime wraps the
    /// error in a TypeInitializationException, and every later access to the class, Init included,
    /// throws again.
    /// </summary>
    static BaseballCollectionNamer()
    {
        // The registry hands out these strings, not the type names, so Camera maps to "Cameras"
        // and TeamsBySeasonEntity to "TeamsBySeasonEntities". Changing a string here changes which
        // named collection the type maps to.
        CollectionNamer.RegisterSharedName(typeof(OfflineStateEntry), "GameOfflineState");
        CollectionNamer.RegisterSharedName(typeof(VideoImport), "VideoFile");
        CollectionNamer.RegisterSharedName(typeof(DataFile), "DataFile");
        CollectionNamer.RegisterSharedName(typeof(AppOfflineStateEntry), "ApplicationUserData");
        CollectionNamer.RegisterSharedName(typeof(FileDownloadEntry), "Download");
        CollectionNamer.RegisterSharedName(typeof(BaseballLoggerTracking), "LoggerTracking");
        CollectionNamer.RegisterSharedName(typeof(Camera), "Cameras");
        CollectionNamer.RegisterSharedName(typeof(TeamsBySeasonEntity), "TeamsBySeasonEntities");
        CollectionNamer.RegisterSharedName(typeof(HistoricalPlayerDataEntity), "HistoricalPlayerData");

        // The baseball kinds the offline provider keeps locally, and their pending changes.
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Security.User), "Users");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.Player), "Players");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.BaseballGamePlayer), "GamePlayers");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.BaseballGameUmpire), "GameUmpires");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.Venue), "Venues");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.Referee), "Referees");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.Season), "Seasons");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Sport.Competition), "Competitions");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Config.AppStorage), "AppStorage");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Assets.ContentGroup), "ContentGroups");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Assets.EntityFile), "EntityFiles");
        // The names need not follow the type names: PracticeSession maps to
        // "BaseballPracticeSessions" and BaseballTeamLoggerBaseballGameAnnotation to
        // "GameAnnotations".
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.Practice.PracticeSession), "BaseballPracticeSessions");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.Practice.PracticeSessionPlayer), "PracticeSessionPlayers");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.Practice.TrainingWorkoutGroup), "TrainingWorkoutGroups");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.Practice.TrainingWorkoutLabel), "TrainingWorkoutLabels");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation), "GameAnnotations");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Annotation.PracticeSessionAnnotation), "PracticeSessionAnnotations");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.SharedGame), "SharedGames");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.SharedPracticeSession), "SharedPracticeSessions");
        CollectionNamer.RegisterSharedName(typeof(LanvaLix.Baseball.Consolidated.BaseballEventEntity), "GameEvents");
        // Each Change<T> gets its own name, apart from the entity's collection:
        // Change<BaseballEventEntity> maps to "GameEventChanges", while BaseballEventEntity maps
        // to "GameEvents".
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.Consolidated.BaseballEventEntity>), "GameEventChanges");
        // Team, Game and BaseballTeamRoster are registered here only through their Change
        // wrappers; this class gives their entity types no name.
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.Team>), "TeamChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.Player>), "PlayerChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.Game>), "GameChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.Practice.PracticeSession>), "BaseballPracticeSessionChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation>), "GameAnnotationChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Annotation.PracticeSessionAnnotation>), "PracticeSessionAnnotationChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Assets.ContentGroup>), "ContentGroupChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Assets.EntityFile>), "EntityFileChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.BaseballTeamRoster>), "RosterChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.BaseballGamePlayer>), "GamePlayerChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.Practice.PracticeSessionPlayer>), "PracticeSessionPlayerChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.BaseballGameUmpire>), "GameUmpireChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.Practice.TrainingWorkoutGroup>), "TrainingWorkoutGroupChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.Practice.TrainingWorkoutLabel>), "TrainingWorkoutLabelChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.Venue>), "VenueChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Sport.Referee>), "RefereeChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Config.AppStorage>), "AppStorageChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.SharedGame>), "SharedGameChanges");
        CollectionNamer.RegisterSharedName(typeof(global::Pelberia.Data.OfflineSupport.Change<LanvaLix.Baseball.SharedPracticeSession>), "SharedPracticeSessionChanges");
    }

    /// <summary>
    /// Calling this more than once is harmless, because the static constructor does not run again.
    /// </summary>
    internal static void Init()
    {
        // Serves only to run the static constructor and to register the types
        // used by the Baseball provider to the CollectionNamer
    }
}
