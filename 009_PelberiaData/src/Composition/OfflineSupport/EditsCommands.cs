/*
 * Wraps a web and a local edit command implementation so that customer edit changes pass through a
 * shared flow together with change tracking and auditing. Each mutating method builds an audit
 * context, then gives the flow the matching changes store, a delegate that registers the change, a
 * delegate for the web call and one for the local call. Customer edits and the edits order use
 * separate changes and audit stores, created once in the constructor and reused by every call.
 * Sharing and restoring work only online: they check connectivity first and never touch the
 * changes stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Web;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Data.Composition.OfflineSupport;

using DynamicData.Kernel;
using Entities;

/// <summary>
/// Commands store specialization handling customer edits relevant changes.
/// Used to provide offline support
/// </summary>
/// <remarks>
/// See: <see cref="Command"/> for details
/// </remarks>
internal class EditsCommands :
    IDataEditsCommands
{
    /// <summary>
    /// Only online and flow are checked for null; the store factories are called right away, so
    /// each instance holds one changes store and one audit store per entity kind.
    /// </summary>
    public EditsCommands(
        IDataEditsCommands localCommands,
        IDataEditsCommands webCommands,
        IChangesStoreFactory changesStoreFactory,
        IAuditStoreFactory auditStoreFactory,
        Web.IOnline online,
        IFlow flow)
    {
        _localCommands = localCommands;
        _webCommands = webCommands;

        _online = online ?? throw new ArgumentNullException(nameof(online));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));

        _editChanges = changesStoreFactory.CreateCustomerEditChangeStore();
        _editsAudit = auditStoreFactory.CreateCustomerEditAuditStore();

        _editsOrderChanges = changesStoreFactory.CreateEditsOrderChangesStore();
        _orderAudit = auditStoreFactory.CreateEditsOrderAuditStore();
    }

    /// <summary>
    /// The single edit's entity data is audited and registered as an add, then the flow receives
    /// both the web and the local create delegates.
    /// </summary>
    public async Task Create(CustomerEditState edit)
    {
        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand,
            OperationType.Add,
            _editsAudit,
            edit.Data);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterAdd(edit.Data),
            () => _webCommands.Create(edit),
            () => _localCommands.Create(edit),
            auditContext);
    }

    /// <summary>
    /// Materializing edits first means the change registration, the audit and both delegates all
    /// see the same items, and a lazy sequence is not re-run on each pass. An empty sequence still
    /// goes through the flow with an empty entity array.
    /// </summary>
    public async Task Create(IEnumerable<CustomerEditState> edits)
    {
        edits = edits.AsArray();

        var entities = edits
            .Select((e) => e.Data)
                .ToArray();

        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand,
            OperationType.Add,
            _editsAudit,
            entities);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterAdd(entities),
            () => _webCommands.Create(edits),
            () => _localCommands.Create(edits),
            auditContext);
    }

    /// <summary>
    /// Same shape as the batch create, but it registers and audits an update; the web delegate is
    /// an async lambda that awaits the web update.
    /// </summary>
    public async Task Update(IEnumerable<CustomerEditState> edits)
    {
        edits = edits.AsArray();

        var entities = edits
            .Select(e => e.Data)
                .ToArray();

        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand,
            OperationType.Update,
            _editsAudit,
            entities);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterUpdate(entities),
            async () =>
                await _webCommands.Update(edits),
            () => _localCommands.Update(edits),
            auditContext);
    }

    /// <summary>
    /// The audit entity and the registered entity are built from the same editType and editsOrder,
    /// so both describe the full new order, for example a dictionary mapping three edit ids to
    /// positions 0, 1 and 2.
    /// </summary>
    public async Task Reorder(EditType editType, IDictionary<string, uint> editsOrder)
    {
        var auditContext = new AuditContext<EditsOrderEntity>(
            OperationMode.OnDemand,
            OperationType.Update,
            _orderAudit,
            new EditsOrderEntity(editType, editsOrder));

        await _flow.ProcessCommand<EditsOrderEntity>(_editsOrderChanges, () =>
        {
            // Registration happens before pruning, so the entry just added is the last one and
            // survives KeepOnlyLastChange; its result is what the flow receives.
            var res = _editsOrderChanges.RegisterUpdate(new EditsOrderEntity(editType, editsOrder));

            // we only ever need to keep the last change for edits order
            // since it is a complete input each time
            _editsOrderChanges.KeepOnlyLastChange(_ => true);

            return res;
        },
        () => _webCommands.Reorder(editType, editsOrder),
        () => _localCommands.Reorder(editType, editsOrder),
        auditContext);
    }

    /// <summary>
    /// Deletes are registered and audited by id only, and materializing the ids gives every
    /// consumer the same set.
    /// </summary>
    public async Task Delete(IEnumerable<string> editIds)
    {
        editIds = editIds.AsArray();

        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand,
            OperationType.Delete,
            _editsAudit,
            editIds.AsArray());

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterDelete(editIds),
            () => _webCommands.Delete(editIds),
            () => _localCommands.Delete(editIds),
            auditContext);
    }

    /// <summary>
    /// Sharing has no offline path: it fails fast when not connected and otherwise calls only the
    /// web commands, so nothing is registered or audited.
    /// </summary>
    public async Task Share(
        string editId,
        IEnumerable<string> clipIds,
        IEnumerable<UserRef> targetCustomers)
    {
        if (_online.IsConnected == false)
            throw new NotSupportedInOfflineModeException(
                CannotBeSharedOfflineError, nameof(this.Share));

        clipIds = clipIds.AsArray();

        // The query delegate sets this when the web call is cancelled, and the closure lets the
        // code after TryQuery tell a timeout apart from other failures.
        var isTimeOut = false;
        var res = await _online.TryQuery(async () =>
        {
            try
            {
                await _webCommands.Share(editId, clipIds, targetCustomers);
            }
            catch (OperationCanceledException)
            {
                isTimeOut = true;

                // Rethrowing leaves the failure to TryQuery, so its result reports no success and
                // the flag decides which exception follows.
                throw;
            }

            return Unit.Default;
        });

        if (res.Success == true)
            return;

        // A cancelled share is reported as a request too large to finish in time; any other
        // failure becomes a web service exception named after the method.
        if (isTimeOut == true)
            throw new ReportableDataException(EditTooLargeError);

        throw new SynergyWebServiceException(nameof(Share));
    }

    /// <summary>
    /// Uses the same timeout handling as Share, but when TryQuery succeeds it returns the value
    /// produced by the web call.
    /// </summary>
    public async Task<string> ShareWithInvite(string editId)
    {
        if (_online.IsConnected == false)
            throw new NotSupportedInOfflineModeException(
                CannotBeSharedOfflineError, nameof(this.ShareWithInvite));

        var isTimeOut = false;
        var res = await _online.TryQuery(async () =>
        {
            try
            {
                return await _webCommands.ShareWithInvite(editId);
            }
            catch (OperationCanceledException)
            {
                isTimeOut = true;

                throw;
            }
        });

        if (res.Success == true)
            return res.Result;

        if (isTimeOut == true)
            throw new ReportableDataException(EditTooLargeError);

        throw new SynergyWebServiceException(nameof(ShareWithInvite));
    }

    /// <summary>
    /// The changes store receives the full edit data while the audit context gets only the edit id;
    /// UpdateSegments and UpdateBookmarks below follow the same pattern.
    /// </summary>
    public async Task SetSharedWith(CustomerEditState edit)
    {
        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand, OperationType.Update,
            _editsAudit, edit.Data.Id);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterUpdate(edit.Data),
            () => _webCommands.SetSharedWith(edit),
            () => _localCommands.SetSharedWith(edit),
            auditContext);
    }

    public async Task UpdateSegments(CustomerEditState edit)
    {
        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand, OperationType.Update,
            _editsAudit, edit.Data.Id);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterUpdate(edit.Data),
            () => _webCommands.UpdateSegments(edit),
            () => _localCommands.UpdateSegments(edit),
            auditContext);
    }

    public async Task UpdateBookmarks(CustomerEditState edit)
    {
        var auditContext = new AuditContext<CustomerEdit>(
            OperationMode.OnDemand, OperationType.Update,
            _editsAudit, edit.Data.Id);

        await _flow.ProcessCommand<CustomerEdit>(_editChanges,
            () => _editChanges.RegisterUpdate(edit.Data),
            () => _webCommands.UpdateBookmarks(edit),
            () => _localCommands.UpdateBookmarks(edit),
            auditContext);
    }

    /// <summary>
    /// Restore calls the web commands directly, without the flow, so no change is registered,
    /// nothing is audited and the local commands are not called; when offline it throws before
    /// that.
    /// </summary>
    public Task Restore(ICollection<string> editIds)
    {
        if (_online.IsConnected == false)
            throw new NotSupportedInOfflineModeException(
                CannotBeRestoredOfflineError, nameof(this.Restore));

        return _webCommands.Restore(editIds);
    }

    private readonly IDataEditsCommands _webCommands;
    private readonly IDataEditsCommands _localCommands;

    private readonly IChangesStore<CustomerEdit> _editChanges;
    private readonly IAuditStore<CustomerEdit> _editsAudit;

    private readonly IChangesStore<EditsOrderEntity> _editsOrderChanges;
    private readonly IAuditStore<EditsOrderEntity> _orderAudit;

    private readonly Web.IOnline _online;
    private readonly IFlow _flow;

    private const string CannotBeSharedOfflineError =
        "Edit cannot be shared. Connectivity to server cannot be established.";

    private const string CannotBeRestoredOfflineError =
        "Edit cannot be restored. Connectivity to server cannot be estabilished.";

    /// <summary>
    /// Shown to the caller through ReportableDataException when a share call is cancelled.
    /// </summary>
    private const string EditTooLargeError =
        "This request is too large to share without timing out. " +
        "Please try again with a smaller set of clips, or share with fewer users at once.";
}
