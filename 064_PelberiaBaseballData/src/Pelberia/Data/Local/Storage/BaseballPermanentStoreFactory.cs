/*
 * Builds the baseball entity stores on the local database. The constructor hands each
 * store-building method to the base factory, split into plain custom stores and full-text search
 * stores. Each plain method creates a store for one entity type and sets up indexes on the listed
 * fields, often nested ids that tie a record to its game or practice session. The two search
 * methods wrap a plain store and give it an id selector, a full-text index fetched from the shared
 * _dbFactory, and the text to index.
 */
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.HistoricalPlayerData;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Local.Storage
{
    using Asset = LanvaLix.Assets.Asset;

    internal sealed class BaseballPermanentStoreFactory : PermanentStoreFactory
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseballPermanentStoreFactory"/> class.
        /// </summary>
        /// <param name="localDbFactory">The local database factory.</param>
        internal BaseballPermanentStoreFactory(ILocalDatabaseFactory localDbFactory)
            : base(localDbFactory)
        {
            // Only method groups are passed here, so these lines build no store themselves.
            RegisterCustomStore(CreateTeamsBySeasonStore);
            RegisterCustomStore(CreateAssetStore);
            RegisterCustomStore(CreateGameEventsStore);
            RegisterCustomStore(CreatePracticeSessionEventsStore);
            RegisterCustomStore(CreateHistoricalPlayerDataStore);
            RegisterCustomStore(CreateContentGroupsStore);
            RegisterCustomStore(CreateTrainingWorkoutGroupsStore);
            RegisterCustomStore(CreateGamePlayersStore);
            RegisterCustomStore(CreatePracticeSessionPlayerStore);
            RegisterCustomStore(CreateRostersStore);

            // Rosters appear in both lists: a plain roster store above and a search roster store
            // here.
            RegisterSearchStore(CreatePlayersSearchStore);
            RegisterSearchStore(CreateRostersSearchStore);
        }

        #endregion

        #region Store Creation

        private IPermanentStore<TeamsBySeasonEntity> CreateTeamsBySeasonStore()
        {
            var store = Create<TeamsBySeasonEntity>();
            store.ConfigureIndex(team => team.SeasonId);
            return store;
        }

        private IPermanentStore<Asset> CreateAssetStore()
        {
            var store = Create<Asset>();
            // AssetId is indexed by property name rather than by lambda; the next two indexes
            // reach into the owning game and practice session.
            store.ConfigureIndex(nameof(Asset.AssetId));
            store.ConfigureIndex(asset => asset.Game.Id);
            store.ConfigureIndex(asset => asset.PracticeSession.Id);
            return store;
        }

        private IPermanentStore<BaseballEventEntity> CreateGameEventsStore()
        {
            var store = Create<BaseballEventEntity>();
            store.ConfigureIndex(e => e.Game.Id);
            return store;
        }

        private IPermanentStore<PracticeEventEntity> CreatePracticeSessionEventsStore()
        {
            var store = Create<PracticeEventEntity>();
            store.ConfigureIndex(e => e.Session.Id);
            return store;
        }

        private IPermanentStore<HistoricalPlayerDataEntity> CreateHistoricalPlayerDataStore()
        {
            var store = Create<HistoricalPlayerDataEntity>();
            // Three separate indexes match the three parts joined into
            // HistoricalPlayerDataEntity.Id as PlayerType:Season:PlayerId.
            store.ConfigureIndex(historyData => historyData.PlayerType);
            store.ConfigureIndex(historyData => historyData.Season);
            store.ConfigureIndex(historyData => historyData.PlayerId);
            return store;
        }

        private IPermanentStore<ContentGroup> CreateContentGroupsStore()
        {
            var store = Create<ContentGroup>();
            // Mirrors the asset store's game and practice session indexes; the lambda parameter is
            // named asset but receives a ContentGroup.
            store.ConfigureIndex(asset => asset.Game.Id);
            store.ConfigureIndex(asset => asset.PracticeSession.Id);
            return store;
        }

        private IPermanentStore<TrainingWorkoutGroup> CreateTrainingWorkoutGroupsStore()
        {
            var store = Create<TrainingWorkoutGroup>();
            store.ConfigureIndex(g => g.Session.Id);
            return store;
        }

        private IPermanentStore<BaseballGamePlayer> CreateGamePlayersStore()
        {
            var store = Create<BaseballGamePlayer>();
            store.ConfigureIndex(gp => gp.Game.Id);
            return store;
        }

        private IPermanentStore<PracticeSessionPlayer> CreatePracticeSessionPlayerStore()
        {
            var store = Create<PracticeSessionPlayer>();
            store.ConfigureIndex(gp => gp.Session.Id);
            return store;
        }

        /// <summary>
        /// The full-text index named Players is fetched through a delegate, so _dbFactory is asked
        /// for it only when that delegate runs; the text indexed for each player is the last name,
        /// one space, then the first name.
        /// </summary>
        private ISearchPermanentStore<Player> CreatePlayersSearchStore()
        {
            // Wrap the player store in search support.
            return new SearchPermanentStore<Player>(Create<Player>(),
                player => player.Id,
                () => _dbFactory.GetFullTextSearch("Players"),
                player => string.Join(" ", [player.LastName, player.FirstName]));
        }

        private IPermanentStore<BaseballTeamRoster> CreateRostersStore()
        {
            var store = Create<BaseballTeamRoster>();
            // Indexes let rosters be filtered by team, by start and end date, and by player.
            store.ConfigureIndex(r => r.Team.Id);
            store.ConfigureIndex(r => r.StartDate);
            store.ConfigureIndex(r => r.EndDate);
            store.ConfigureIndex(r => r.Player.Id);

            return store;
        }

        /// <summary>
        /// Builds a second roster store through CreateRostersStore, with the same four indexes, and
        /// wraps it for search over the "BaseballTeamRosters" index, keyed by roster Id; the text
        /// comes from the roster's Player, last name first.
        /// </summary>
        private ISearchPermanentStore<BaseballTeamRoster> CreateRostersSearchStore()
        {
            // Wrap the regular roster store with search support.
            return new SearchPermanentStore<BaseballTeamRoster>(CreateRostersStore(),
                roster => roster.Id,
                () => _dbFactory.GetFullTextSearch("BaseballTeamRosters"),
                roster => string.Join(" ", [roster.Player.LastName, roster.Player.FirstName]));
        }

        #endregion
    }
}
