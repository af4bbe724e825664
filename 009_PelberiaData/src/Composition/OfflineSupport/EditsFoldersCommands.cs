/*
 * Sends each edits-folder command through one IFlow call, passing the change store, a callback
 * that records the change, the web call, the local call and an audit context. ProcessCommand
 * decides which of these run and in what order. The change and audit stores are created once in
 * the constructor and shared by every command on this instance.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class EditsFoldersCommands : IDataEditsFoldersCommands
{
    /// <summary>
    /// Both command targets are interface instances, so any implementation can be supplied, and
    /// none is checked for null here.
    /// </summary>
    private readonly IDataEditsFoldersCommands _webCommands;
    private readonly IDataEditsFoldersCommands _localCommands;
    
    private readonly IChangesStore<EditsFolder> _editsFolderChanges;

    private readonly IAuditStore<EditsFolder> _editsFolderAudit;
    
    private readonly IFlow _flow;

    public EditsFoldersCommands(
        IDataEditsFoldersCommands localCommands,
        IDataEditsFoldersCommands webCommands,
        IChangesStoreFactory changesStoreFactory,
        IAuditStoreFactory auditStoreFactory,
        IFlow flow)
    {
        _localCommands = localCommands;
        _webCommands = webCommands;
        // Of the constructor arguments, only flow is checked here, so a null flow fails at
        // construction rather than on the first command.
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));
        _editsFolderChanges = changesStoreFactory.CreateEditsFolderChangeStore();
        _editsFolderAudit = auditStoreFactory.CreateEditsFolderAuditStore();
    }

    public async Task Create(EditsFolderState folder)
    {
        var auditContext = new AuditContext<EditsFolder>(OperationMode.OnDemand,
            OperationType.Add, _editsFolderAudit, folder.Data);
        await _flow.ProcessCommand(
            _editsFolderChanges,
            () => _editsFolderChanges.RegisterAdd(folder.Data),
            () => _webCommands.Create(folder),
            () => _localCommands.Create(folder),
            auditContext);
    }

    public async Task Create(IEnumerable<EditsFolderState> folders)
    {
        // The audit context gets an array snapshot taken now, but the lambdas below enumerate
        // folders again each time they run. A caller should pass a materialized collection so
        // every step sees the same folders.
        var auditContext = new AuditContext<EditsFolder>(OperationMode.OnDemand,
            OperationType.Add, _editsFolderAudit, folders.Select(e => e.Data).ToArray());
        // The web and local Create calls here use the extension overload, which creates the
        // folders one by one.
        await _flow.ProcessCommand(
            _editsFolderChanges,
            () => _editsFolderChanges.RegisterAdd(folders.Select(e => e.Data)),
            () => _webCommands.Create(folders),
            () => _localCommands.Create(folders),
            auditContext);
    }

    public async Task Update(IEnumerable<EditsFolderState> edits)
    {
        var auditContext = new AuditContext<EditsFolder>(OperationMode.OnDemand,
            OperationType.Update, _editsFolderAudit, edits.Select(e => e.Data).ToArray());
        await _flow.ProcessCommand(
            _editsFolderChanges,
            () => _editsFolderChanges.RegisterUpdate(edits.Select(e => e.Data)),
            () => _webCommands.Update(edits),
            () => _localCommands.Update(edits),
            auditContext);
    }

    public async Task Delete(IEnumerable<string> editIds)
    {
        // Delete audits by id strings rather than EditsFolder objects, because only ids are given.
        var auditContext = new AuditContext<EditsFolder>(OperationMode.OnDemand,
            OperationType.Delete, _editsFolderAudit, editIds.ToArray());
        await _flow.ProcessCommand(
            _editsFolderChanges,
            () => _editsFolderChanges.RegisterDelete(editIds),
            () => _webCommands.Delete(editIds),
            () => _localCommands.Delete(editIds),
            auditContext);
    }
}
