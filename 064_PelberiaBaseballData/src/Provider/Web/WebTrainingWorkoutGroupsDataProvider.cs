/*
 * Reads and writes training workout groups through the baseball endpoints of ISynergyClient, with
 * no local counterpart behind it. Reads by session or by id page through GetAll, and return an
 * empty result without a request when given no ids. Inserts and updates first run CleanupBirthDate
 * over the players of every group, then send all groups in one call. Deleting by session first
 * reads the groups of those sessions and then deletes them by id.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebTrainingWorkoutGroupsDataProvider(ISynergyClient webClient, IdFactory idFactory)
    : WebDataProviderBase<TrainingWorkoutGroup>(webClient, idFactory), ITrainingWorkoutGroupDataProvider
{
    #region Common
    /// <summary>
    /// Asking this web provider for a local counterpart throws InvalidOperationException.
    /// </summary>
    ITrainingWorkoutGroupDataProvider ITrainingWorkoutGroupDataProvider.Local => throw new InvalidOperationException();
    #endregion

    public Task<IEnumerable<TrainingWorkoutGroup>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default)
    {
        // No session ids means an empty result and no request.
        if (sessionIds.IsEmpty())
            return Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());

        return _webClient.GetAll<TrainingWorkoutGroup>(o =>
            _webClient.Baseball.TrainingWorkoutGroups.GetByPracticeSessions(sessionIds, o.Skip, null, cancellation)
        );
    }

    #region StronglyTypedMethods
    public override Task<IEnumerable<TrainingWorkoutGroup>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty())
            return Task.FromResult(Enumerable.Empty<TrainingWorkoutGroup>());

        return _webClient.GetAll<TrainingWorkoutGroup>(o =>
            _webClient.Baseball.TrainingWorkoutGroups.Get(ids, o.Skip, null, cancellation)
        );
    }

    #region Create/Update
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<TrainingWorkoutGroup> groups)
    {
        // SelectMany flattens the players of all groups, so CleanupBirthDate runs over every
        // player before Create sends them.
        groups.SelectMany(g => g.Players).CleanupBirthDate();

        return _webClient.Baseball.TrainingWorkoutGroups.Create(groups);
    }

    protected override Task<Response> UpdateCore(IEnumerable<TrainingWorkoutGroup> groups)
    {
        // The same player step as in InsertCore, applied before the update is sent.
        groups.SelectMany(g => g.Players).CleanupBirthDate();


        return _webClient.Baseball.TrainingWorkoutGroups.Update(groups);
    }
    #endregion

    // NOTE: web provider does not support removing the groups from each individual session. Instead,
    // this is handled by plan provider (since group does not have reference to session, it cannot find
    // out what session is being deleted).
    public Task DeleteById(IEnumerable<string> groupIds)
    {
        if (groupIds.IsEmpty())
            return Task.CompletedTask;

        // All ids go to the service in one Delete request.
        return _webClient.Baseball.TrainingWorkoutGroups.Delete(groupIds);
    }

    public async Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
    {
        // Takes two round trips: a paged read of the sessions' groups, then a delete. If no groups
        // are found, DeleteById receives no ids and sends nothing.
        var groups = await GetBySession(sessionIds);
        await DeleteById(groups.Select(g => g.Id));
    }

    /// <summary>
    /// The session keys are dropped; the group ids of every session are flattened into one list and
    /// deleted by id.
    /// </summary>
    Task ITrainingWorkoutGroupDataProvider.Delete(IReadOnlyDictionary<string, IEnumerable<string>> groupIdsBySessionId) => DeleteById(groupIdsBySessionId.SelectMany(x => x.Value));
    #endregion

    #region StronglyTypedOfflineMethods
    public Task Undelete(IEnumerable<string> groupIds)
    {
        // An empty id list completes at once, without a Restore request.
        if (groupIds.IsEmpty())
            return Task.CompletedTask;

        return _webClient.Baseball.TrainingWorkoutGroups.Restore(groupIds);
    }
    #endregion
}
