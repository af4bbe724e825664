/*
 * Serves practice sessions through IFlow, pairing local and web readers and keeping a permanent
 * session store in line with what the web returns. No mergeOfflineChanges callback is given
 * anywhere, so no pending local changes are layered onto these results.
 */
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Composition.OfflineSupport
{
  class PracticeSessionsProvider : IDataPracticeSessionsProvider
  {
    private readonly IDataPracticeSessionsProvider _localPracticeSessions;
    private readonly IDataPracticeSessionsProvider _webPracticeSessions;
    private readonly IPermanentStore<LanvaLix.Editor.PracticeSession> _practiceSessionsStore;
    private readonly IFlow _flow;

    public PracticeSessionsProvider(
      IDataPracticeSessionsProvider localPracticeSessions,
      IDataPracticeSessionsProvider webPracticeSessions,
      IPermanentStoreFactory permanentStoreFactory,
      IFlow flow
    )
    {
      _localPracticeSessions = localPracticeSessions;
      _webPracticeSessions = webPracticeSessions;
      // Only flow is null-checked; a null factory fails on the next line when its create method is
      // called.
      _flow = flow ?? throw new System.ArgumentNullException(nameof(flow));

      _practiceSessionsStore = permanentStoreFactory.CreatePracticeSessionsStore();
    }

    public Task<IEnumerable<LanvaLix.Editor.PracticeSession>> GetAll(CancellationToken cancellation = default)
    {
      return _flow.ProcessQuery(
        offlineTsk: async cancel => await _localPracticeSessions.GetAll(cancel).ConfigureAwait(false),
        onlineTsk: async cancel => await _webPracticeSessions.GetAll(cancel).ConfigureAwait(false),
        offlineUpdate: entities => _practiceSessionsStore.OfflineUpdate(entities, cancellation),
        publishChanges: null,
        cancellation: cancellation);
    }

    /// <summary>
    /// Refreshes the store with the single online session for this edit id; an edit with no
    /// session online (not published, or unpublished) has its stored ones removed.
    /// </summary>
    public Task<LanvaLix.Editor.PracticeSession> GetByEditId(string editId, CancellationToken cancellation = default)
    {
      return _flow.ProcessQuery(
       offlineTsk: async cancel => await _localPracticeSessions.GetByEditId(editId, cancel).ConfigureAwait(false),
       onlineTsk: async cancel => await _webPracticeSessions.GetByEditId(editId, cancel).ConfigureAwait(false),
       offlineUpdate: async genericItem => await (genericItem.OnlineResult.Result is { } session
         ? _practiceSessionsStore.Refresh(session, cancellation)
         : _practiceSessionsStore.Remove((await _practiceSessionsStore.QueryAsync(o => o.EditId == editId, cancellation)).Select(o => o.Id), cancellation)),
       publishChanges: null,
       cancellation: cancellation);
    }
  }
}
