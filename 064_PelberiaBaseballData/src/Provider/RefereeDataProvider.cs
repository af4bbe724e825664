/*
 * Serves referee lookups and edits on top of the offline-support base, which is given a web and a
 * local provider. Lookups by sport can copy web results into a permanent store, while inserts and
 * updates go only to the web provider.
 */
using Pelberia.Baseball.Model;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class RefereeDataProvider : OfflineSupportDataProviderBase<IRefereeDataProvider>, IRefereeDataProvider
{
    private readonly IPermanentStore<Referee> _store;
    internal RefereeDataProvider(IOfflineSupportDataProviderContext context,
                                 IRefereeDataProvider webProvider,
                                 IRefereeDataProvider localProvider,
                                 IPermanentStore<Referee> store) : base(context, webProvider, localProvider) => _store = store;

    public Task<IEnumerable<Referee>> GetById(IEnumerable<string> ids,
                                              CancellationToken cancellation = default)
    {
        // The condition handed to the base is always false here, and no callback is given for web
        // results.
        return Query(p => p.GetById(ids, cancellation),
            () => false,
            null,
            cancellation);
    }

    public Task<IEnumerable<Referee>> GetBySport(string sportId,
                                                 bool syncToOffline = false,
                                                 CancellationToken cancellation = default)
    {
        return Query(p => p.GetBySport(sportId, syncToOffline, cancellation),
            () => true,
            webUmpires => _store.RefreshAsyncIf(syncToOffline, webUmpires),
            cancellation);
    }

    /// <summary>
    /// Writes reach only the web provider, through ExecuteOnlineOnly.
    /// </summary>
    public Task Insert(IEnumerable<Referee> referees) => ExecuteOnlineOnly(() => Web.Insert(referees));

    public Task Update(IEnumerable<Referee> referees) => ExecuteOnlineOnly(() => Web.Update(referees));
}
