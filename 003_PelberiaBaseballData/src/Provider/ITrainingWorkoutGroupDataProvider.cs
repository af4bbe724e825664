using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// Groups belong to practice sessions; Local exposes the offline side of this contract.
/// </summary>
public interface ITrainingWorkoutGroupDataProvider
{
    ITrainingWorkoutGroupDataProvider Local { get; }

    Task<IEnumerable<TrainingWorkoutGroup>> GetBySession(IEnumerable<String> sessionIds, CancellationToken cancellation = default);

    Task<IEnumerable<TrainingWorkoutGroup>> GetById(IEnumerable<String> ids, CancellationToken cancellation = default);

    Task Insert(IEnumerable<TrainingWorkoutGroup> groups);
    
    Task Update(IEnumerable<TrainingWorkoutGroup> groups);

    Task DeleteById(IEnumerable<String> groupIds);

    /// <summary>
    /// Deletes a training workout group (soft delete)
    /// </summary>
    /// <param name="cleanChangeStore">
    /// if true it removes from database and changestore
    /// otherwise update of database is registered in changestore 
    /// </param>
    Task DeleteBySession(IEnumerable<String> sessionIds, bool cleanChangeStore);

    /// <summary>
    /// Ids to delete are grouped by the session that owns them.
    /// </summary>
    Task Delete(IReadOnlyDictionary<String, IEnumerable<String>> groupIdsBySessionId);

    /// <summary>
    /// Reverses a soft delete for the given group ids.
    /// </summary>
    Task Undelete(IEnumerable<String> groupIds);
}
