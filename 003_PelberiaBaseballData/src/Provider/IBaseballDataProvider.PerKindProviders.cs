/*
 * Gathers one property per data kind, such as teams, games, assets, annotations and configuration,
 * behind one root that also extends IOfflineDataProvider. Callers reach every store through this
 * single object. Besides those properties, it declares three things: asynchronous setup for a User
 * with an offline flag, creation of a local database for a user id and name, and registration of a
 * retry confirmation callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IBaseballDataProvider : IOfflineDataProvider
    {
        ISportDataProvider Sport { get; }

        ITeamDataProvider Teams { get; }

        IPlayerDataProvider Players { get; }

        IGameDataProvider Games { get; }

        IAssetDataProvider Assets { get; }

        IGameEventDataProvider GameEvents { get; }

        IPracticeSessionDataProvider PracticeSessions { get; }

        IPracticeSessionEventDataProvider PracticeSessionEvents { get; }

        IGameAnnotationDataProvider GameAnnotations { get; }

        IPracticeSessionAnnotationDataProvider PracticeSessionAnnotations { get; }

        IContentGroupDataProvider ContentGroups { get; }

        IReportDataProvider Reports { get; }

        ISecurityDataProvider Security { get; }

        IEntityFileDataProvider EntityFiles { get; }

        IOperationsDataProvider Operations { get; }

        ICameraDataProvider Cameras { get; }

        ILeagueDataProvider Leagues { get; }

        ISeasonDataProvider Seasons { get; }

        ICompetitionDataProvider Competitions { get; }

        IRosterDataProvider Rosters { get; }

        IGamePlayerDataProvider GamePlayers { get; }

        IPracticeSessionPlayerDataProvider PracticeSessionPlayers { get; }

        IGameUmpireDataProvider GameUmpires { get; }

        ITrainingWorkoutGroupDataProvider TrainingWorkoutGroups { get; }

        ITrainingWorkoutLabelDataProvider TrainingWorkoutLabels { get; }

        IVideoDataProvider Video { get; }

        IEditorDataProvider Editor { get; }

        ISharedAssetDataProvider SharedAssets { get; }

        IVenueDataProvider Venues { get; }

        IRefereeDataProvider Referees { get; }

        /// <summary>
        /// Unlike its neighbours, Connection is an IConnectionHealth and not a data store. It
        /// exposes the Check method declared there.
        /// </summary>
        IConnectionHealth Connection { get; }
        
        IVideoImportsDataProvider VideoImports { get; }
        
        IConfigurationDataProvider Configuration { get; }
        
        ISharedGameDataProvider SharedGames { get; }
        
        ISharedPracticeSessionDataProvider SharedPracticeSessions { get; }
        
        IMetadataDataProvider Metadata { get; }


        /// <summary>
        /// Takes the whole User object plus an offline flag, and returns a Task the caller must
        /// await.
        /// </summary>
        Task Configure(User user, bool offline);

        /// <summary>
        /// Runs synchronously and takes the user's id and name as plain strings. setOfflineMode is
        /// a flag separate from Configure's offline argument.
        /// </summary>
        void InitializeLocalDatabase(string userId, string username, bool setOfflineMode);

        /// <summary>
        /// The callback gets the exception, a ping flag and a cancellation token. It answers with
        /// a nullable bool, which allows three replies. Keep the returned IDisposable; it is the
        /// only handle given back.
        /// </summary>
        IDisposable RegisterRetryQueryConfirmation(
            Func<(Exception? ex, bool ping, CancellationToken cancellation), Task<bool?>> confirmation);
    }
}
