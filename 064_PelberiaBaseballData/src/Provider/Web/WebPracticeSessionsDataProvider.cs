using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider.Web;

/// <summary>
/// Web provider for practice session data operations
/// </summary>
internal sealed class WebPracticeSessionsDataProvider(ISynergyClient webClient, IdFactory idFactory)
    : WebDataProviderBase<PracticeSession>(webClient, idFactory), IPracticeSessionDataProvider
{
    #region IPracticeSessionsDataProvider Implementation

    /// <summary>
    /// There is no local store behind the web provider; requesting one through the interface always
    /// throws.
    /// </summary>
    IPracticeSessionDataProvider IPracticeSessionDataProvider.Local => throw new InvalidOperationException();

    /// <summary>
    /// Retrieves a batch of practice sessions by their ids
    /// </summary>
    /// <param name="ids">The batch of session ids to retrieve</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public override Task<IEnumerable<PracticeSession>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        // An empty id set returns an empty result without a request.
        if(ids.IsEmpty())
            return Task.FromResult(Enumerable.Empty<PracticeSession>());

        // GetAll pages through the service using each page's skip offset until every requested
        // session is returned.
        return _webClient.GetAll(o => _webClient.Baseball.PracticeSessions.Get(ids, o.Skip, null, cancellation), null, null, cancellation);
    }

    /// <summary>
    /// Retrieves a batch of practice sessions by their ids
    /// </summary>
    /// <param name="practiceSessionIds">The batch of session ids to retrieve</param>
    /// <param name="syncOffline">True to sync online data with the offline reference tables - only supported for the Offline service provider</param>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task<IEnumerable<PracticeSession>> GetByIds(string[] practiceSessionIds, bool? syncOffline = null, CancellationToken cancellation = default)
    {
        // syncOffline is ignored here; this is only an array overload of GetById.
        return GetById(practiceSessionIds, cancellation);
    }

    /// <summary>
    /// Retrieves the sessions for the current user team
    /// </summary>
    /// <param name="cancellation">A token to cancel the operation</param>
    public Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default)
    {
        // Every session for the current user's team is fetched page by page, which can be large
        // because duplicate searches depend on it.
        return _webClient.GetAll(o => _webClient.Baseball.PracticeSessions.GetByCurrentUserTeam(o.Skip, null, cancellation), null, null, cancellation);
    }

    /// <summary>
    /// Searches practice sessions for duplication by comparing their Utc date
    /// and the team
    /// </summary>
    /// <param name="session">The session being uploaded to verify against</param>
    /// <param name="cancellation">The token to cancel the operation</param>
    public async Task<IEnumerable<PracticeSession>> SearchForDuplicatePracticeSessions(PracticeSession session, CancellationToken cancellation = default)
    {
        // Duplicate detection runs on the client, so each call downloads the team's full session
        // list.
        var sessions = await GetAll(cancellation);
        // A match needs the same Utc and team but a different id; if both sides have no owner or
        // team, the null team ids compare equal and count as a match.
        return sessions.Where(g => g.Id != session.Id
            && g.Utc == session.Utc
            && g.Owner?.Team?.Id == session.Owner?.Team?.Id);
    }

    /// <summary>
    /// Creates a batch of practice sessions
    /// </summary>
    /// <param name="sessions">The batch of entities to create</param>
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<PracticeSession> sessions) => _webClient.Baseball.PracticeSessions.Create(sessions);

    /// <summary>
    /// Updates a batch of practice sessions
    /// </summary>
    /// <param name="sessions">The batch of entities to update</param>
    protected override Task<Response> UpdateCore(IEnumerable<PracticeSession> sessions) => _webClient.Baseball.PracticeSessions.Update(sessions);

    /// <summary>
    /// Deletes a batch of PracticeSessions by their ids
    /// </summary>
    /// <param name="sessionIds">The batch of entity ids to delete</param>
    /// <param name="cleanChangesStore">Parameter retained in the interface, however is irrelevant in the web provider as it has no downstream components</param>
    public Task DeleteById(IEnumerable<string> sessionIds, bool cleanChangesStore)
    {
        // An empty id set completes without a request; cleanChangesStore has no effect here.
        if (sessionIds.IsEmpty())
            return Task.CompletedTask;

        return _webClient.Baseball.PracticeSessions.Delete(sessionIds);
    }

    /// <summary>
    /// Restore deleted practice sessionIds
    /// </summary>
    /// <param name="sessionIds">The practice session ids to restore</param>
    public Task Undelete(IEnumerable<string> sessionIds)
    {
        // Empty input completes immediately without contacting the service.
        if (sessionIds.IsEmpty())
            return Task.CompletedTask;

        return _webClient.Baseball.PracticeSessions.Restore(sessionIds);
    }
    #endregion
    }
