/*
 * Reads practice sessions from the offline permanent store, either all of them or the one tied to
 * an edit id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Local.Queries;

public class LocalPracticeSessionsProvider : IDataPracticeSessionsProvider
{
    private readonly IPermanentStore<PracticeSession> _practiceSessionsStore;

    public LocalPracticeSessionsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _practiceSessionsStore = permanentStoreFactory.CreatePracticeSessionsStore();
    }

    public Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default)
    {
        return _practiceSessionsStore.QueryAsync(null, cancellation);
    }

    public async Task<PracticeSession> GetByEditId(string editId, CancellationToken cancellation = default)
    {
        // This lookup is a query rather than a keyed get, because sessions are matched on their
        // EditId field.
        var sessions = await _practiceSessionsStore.QueryAsync(o => o.EditId == editId, cancellation);
        // If several sessions share the edit id, the first one returned by the store is used. If
        // none match, the result is the default.
        return sessions?.FirstOrDefault();
    }
}
