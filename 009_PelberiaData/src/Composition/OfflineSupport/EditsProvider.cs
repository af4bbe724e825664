/*
 * Combines a local and a remote edits provider into one IDataEditsProvider that also overlays
 * recorded offline changes on the edits it returns. Each query method hands _flow.ProcessQuery
 * five delegates: one reads the local provider, one reads the web provider, one writes the online
 * results into the permanent edit store, one merges recorded changes from the changes filter into
 * the result, and one publishes differences to the data aggregator's observers. GetSentEdits and
 * GetDeletedEdits skip that flow and ask only the web provider through _online. A failed read of
 * the changes is logged as a warning, and the unmerged data is returned.
 */
namespace Pelberia.Data.Composition.OfflineSupport;

using System.Collections.Immutable;
using Serilog;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Commands;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix.Editor;

internal class EditsProvider : IDataEditsProvider {
    private readonly IDataEditsProvider _localEdits;
    private readonly IDataEditsProvider _webEdits;
    private readonly IPermanentStore<CustomerEdit> _editsStore;
    private readonly IChangesFilter<CustomerEdit> _changesFilter;
    private readonly IOffline _offline;
    private readonly IDataAggregator _dataAggregator;
    private readonly IFlow _flow;
    private readonly IOnline _online;

    /// <summary>
    /// Only offline, dataAggregator and flow are checked for null, throwing ArgumentNullException;
    /// localEdits, webEdits and online are stored as given. The edit store and change store are
    /// built once here from their factories, and the changes filter wraps that change store.
    /// </summary>
    public EditsProvider(IDataEditsProvider localEdits, IDataEditsProvider webEdits,
        IPermanentStoreFactory permanentStoreFactory, IChangesStoreFactory changesStoreFactory,
        IFlow flow, IOnline online, IOffline offline, IDataAggregator dataAggregator) {
        _localEdits = localEdits;
        _webEdits = webEdits;
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        _dataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _online = online;

        _editsStore =
            permanentStoreFactory.CreateCustomerEditStore();

        var changesStore =
            changesStoreFactory.CreateCustomerEditChangeStore();

        _changesFilter =
            ChangesFilterFactory.CreateCustomerEditChangesFilter(changesStore);
    }

    /// <summary>
    /// These explicit implementations hand out the wrapped providers, so callers reach them without
    /// the merging and publishing done here.
    /// </summary>
    IDataEditsProvider IDataEditsProvider.Local => _localEdits;
    IDataEditsProvider IDataEditsProvider.Remote => _webEdits;

    public Task<CustomerEditState> Get(string editId, CancellationToken cancellation = default) {
        return _flow.ProcessQuery(
            async editCancellation => await _localEdits.Get(editId, editCancellation).ConfigureAwait(false),
            async editCancellation => await _webEdits.Get(editId, editCancellation).ConfigureAwait(false),
            edit => _editsStore.Refresh(edit.OnlineResult.Result.Data, cancellation),
            async context => {
                var local = context.Result;
                // The change lookup runs through _offline.TryQuery, and its outcome is read
                // through Success and Error rather than by catching exceptions here.
                var changeSet = await _offline
                    .TryQuery(async () => await _changesFilter.Get(editId))
                    .ConfigureAwait(false);

                if (!changeSet.Success) {
                    Logger.Warning(changeSet.Error, "Failed to apply changes for EditId: '" + editId + "'");
                }

                // A failed, null or empty change set leaves the edit as it was read; otherwise
                // MergingStrategies.ApplyChanges folds the changes into its data, and a new state
                // wraps the result.
                if (changeSet.Success && changeSet.Result is not null && changeSet.Result.Any()) {
                    var updated = MergingStrategies.ApplyChanges(local.Data, changeSet.Result);
                    local = new CustomerEditState(updated);
                }

                return local;
            },
            PublishEditChange,
            cancellation: cancellation);
    }

    public Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = default) {
        return _flow.ProcessQuery(
                async editsCancellation => await _localEdits.Get(editIds, editsCancellation).ConfigureAwait(false),
                async editsCancellation => await _webEdits.Get(editIds, editsCancellation).ConfigureAwait(false),
                edits => OfflineUpdateExtensions.OfflineUpdate(_editsStore, edits, cancellation),
                async context => {
                    var result = context.Result;
                    var aggregated = await ApplyChanges(result).ConfigureAwait(false);

                    // Entries left with a null value after merging are dropped rather than
                    // wrapped.
                    return aggregated
                        .Where(e => e.Value is not null)
                        .Select(e => new CustomerEditState(e.Value))
                        .ToArray();
                },
                queryResults => PublishEditChanges(queryResults), cancellation: cancellation);
    }

    /// <summary>
    /// type and since filter the provider calls and decide which recorded change groups get merged;
    /// since also decides how the store is updated and whether existing edits are published again.
    /// </summary>
    public Task<IEnumerable<CustomerEditState>> GetAll(EditType? type = null, DateTime? since = null,
        CancellationToken cancellation = default) {
        return _flow.ProcessQuery(
                async editsCancellation => await _localEdits.GetAll(type, since, editsCancellation).ConfigureAwait(false),
                async editsCancellation => await _webEdits.GetAll(type, since, editsCancellation).ConfigureAwait(false),
                edits => OfflineUpdateEdits(edits, since, cancellation),
                async context => {
                    var result = context.Result;

                    var aggregated = await ApplyChanges(result, type, since).ConfigureAwait(false);

                    return aggregated
                        .Where(e => e.Value is not null)
                        .Select(e => new CustomerEditState(e.Value))
                        .ToArray();
                },
                queryResults => PublishEditChanges(queryResults, since),
                cancellation: cancellation);
    }

    /// <summary>
    /// Nothing is stored or merged here, and a failed query is logged and returned as an empty
    /// sequence, the same result as a query that found no edits.
    /// </summary>
    public async Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId,
        CancellationToken cancellation = default) {
        var sent = await _online.TryQuery(() =>
            _webEdits.GetSentEdits(originalEditId, cancellation));

        if (sent.Success) {
            return sent.Result;
        }

        Log.Error("Failed to get sent edits");

        return [];
    }

    /// <summary>
    /// Follows the same online-only pattern as GetSentEdits.
    /// </summary>
    public async Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = default) {
        var deleted = await _online.TryQuery(() =>
            _webEdits.GetDeletedEdits(cancellation));

        if (deleted.Success) {
            return deleted.Result;
        }

        Log.Error("Failed to get deleted edits");

        return [];
    }

    private async Task<IDictionary<string, CustomerEdit>> ApplyChanges(IEnumerable<CustomerEditState> edits,
        EditType? type = null,
        DateTime? since = null) {
        // ToDictionary throws ArgumentException if two edits share an Id, so the input must hold
        // each Id once.
        IDictionary<string, CustomerEdit> editsDictionary = edits.ToDictionary(e => e.Data.Id, e => e.Data);
        var ids = editsDictionary.Keys;

        // The keys are passed along so that change groups for these edits are kept even when their
        // entity fails the type and date filters.
        var changes = await GetChanges(ids, type, since).ConfigureAwait(false);

        editsDictionary = editsDictionary.ApplyChanges(changes);

        return editsDictionary;
    }

    private async Task<IDictionary<string, ChangeSet<CustomerEdit>>> GetChanges(IEnumerable<string> editIds,
        EditType? type, DateTime? since) {
        var result = new Dictionary<string, ChangeSet<CustomerEdit>>();

        // Every change group flagged HasChanges is loaded, and the filtering by id, type and date
        // happens in memory below.
        var changesAttempt = await _offline.TryQuery(async () => await _changesFilter.GetAll(g => g.HasChanges),
            null).ConfigureAwait(false);

        if (!changesAttempt.Success) {
            Logger.Warning(changesAttempt.Error, "Failed to apply Edit changes");
        }

        if (changesAttempt.Success && changesAttempt.Result is not null && changesAttempt.Result.Any()) {
            // With type Active an entity matches when it is Confirmed or Pending; any other type
            // must match exactly, and a null type matches everything. For example, type Active and
            // an entity of type Pending give true.
            bool MatchesTypeOf(CustomerEdit e) {
                if (type is not null) {
                    return type == EditType.Active
                        ? e.EditType == EditType.Confirmed || e.EditType == EditType.Pending
                        : e.EditType == type;
                }

                return true;
            }

            bool MatchesUpdatedDateOf(CustomerEdit e) {
                if (since.HasValue) {
                    // The comparison is strict, so an entity updated exactly at since does not
                    // match.
                    return e.Updated > since;
                }

                return true;
            }

            // A group is kept if any single change targets one of the requested ids or carries an
            // entity that passes both filters; a change with a null entity can match only by id.
            bool AtLeastOneChangeInGroupMatches(ChangeSet<CustomerEdit> group)
                => group.Any(change => editIds.Contains(change.ChangedEntityId)
                                       || (change.Entity is not null
                                           && MatchesTypeOf(change.Entity)
                                           && MatchesUpdatedDateOf(change.Entity)));

            foreach (var cs in changesAttempt.Result.Where(cs => AtLeastOneChangeInGroupMatches(cs.Value))) {
                result[cs.Key] = cs.Value;
            }
        }

        return result;
    }

    /// <summary>
    /// Compares the offline and online result sets by Id. For example, local {A,B} and online {B,C}
    /// publish Add with C and Delete with A, and when since is set B is also pushed to
    /// EditChangesObserver.
    /// </summary>
    internal void PublishEditChanges(Flow.QueryResults<IEnumerable<CustomerEditState>> entities,
        DateTime? since = null) {
        var allLocal = entities.OfflineResult.Result.Select(x => x.Data.Id).ToImmutableHashSet();
        var allOnline = entities.OnlineResult.Result.Select(x => x.Data.Id).ToImmutableHashSet();

        var added = entities.OnlineResult.Result
            .Where(e => allLocal.Contains(e.Data.Id) == false)
            .ToArray();

        if (added.Length != 0) {
            _dataAggregator.EditArrangementChangesObserver.OnNext(CustomerEditOperation.Add(added));
        }

        var removed = entities.OfflineResult.Result
            .Where(e => allOnline.Contains(e.Data.Id) == false)
            .Select(e => e.Data.Id)
            .ToArray();

        if (removed.Length != 0) {
            _dataAggregator.EditArrangementChangesObserver.OnNext(CustomerEditOperation.Delete(removed));
        }

        // Edits present on both sides are published with the oldest Updated first, so observers
        // receive them in update order.
        if (since.HasValue) {
            entities.OnlineResult.Result
                .Where(e => allLocal.Contains(e.Data.Id))
                .OrderBy(e => e.Data.Updated)
                .ToArray()
                .ForEach(e =>
                    _dataAggregator.EditChangesObserver.OnNext(e));
        }
    }

    /// <summary>
    /// Publishes the online result, not the merged local one.
    /// </summary>
    internal void PublishEditChange(Flow.QueryResults<CustomerEditState> entity) =>
        _dataAggregator.EditChangesObserver.OnNext(entity.OnlineResult.Result);

    /// <summary>
    /// Without since the full OfflineUpdate path is used; with since only Refresh is called, and
    /// only with the online data.
    /// </summary>
    internal Task OfflineUpdateEdits(Flow.QueryResults<IEnumerable<CustomerEditState>> edits, DateTime? since,
        CancellationToken cancellation) {
        return since is null
            ? OfflineUpdateExtensions.OfflineUpdate(_editsStore, edits, cancellation)
            : _editsStore.Refresh(edits.OnlineResult.Result.Select(e => e.Data), cancellation);
    }
}
