/*
 * Routes editor folder commands through IFlow, pairing a local and a web implementation with one
 * change store and one audit store for EditorFolder. Each method takes the EditorFolder data out
 * of its states and builds an on-demand AuditContext. It then gives ProcessCommand a delegate that
 * registers the pending change, plus delegates for the web and local calls. Folder states already
 * hold the entity, so their Data is recorded as is rather than wrapped in a new entity type.
 */
using DynamicData.Kernel;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix;
using LanvaLix.Editor;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport
{
    internal class EditorFoldersCommands : IDataEditorFoldersCommands
    {
        private readonly IDataEditorFoldersCommands _webCommands;
        private readonly IDataEditorFoldersCommands _localCommands;
        private readonly IChangesStore<EditorFolder> _editsFolderChanges;
        private readonly IAuditStore<EditorFolder> _editsFolderAudit;
        private readonly IFlow _flow;

        public EditorFoldersCommands(IDataEditorFoldersCommands localCommands, IDataEditorFoldersCommands webCommands, IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IFlow flow)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            _flow = flow ?? throw new ArgumentNullException(nameof(flow));
            // Both stores are created once per instance and shared by every folder call.
            _editsFolderChanges = changesStoreFactory.CreateEditorFolderChangeStore();
            _editsFolderAudit = auditStoreFactory.CreateEditorFolderAuditStore();
        }

        #region IDataEditorFoldersCommands
        public async Task Create(EditorFolderState folder)
        {
            // The folder's own Data instance is audited and registered, and no copy is made here.
            var auditContext = new AuditContext<EditorFolder>(OperationMode.OnDemand, OperationType.Add, _editsFolderAudit, folder.Data);
            await _flow.ProcessCommand(_editsFolderChanges, () => _editsFolderChanges.RegisterAdd(folder.Data), () => _webCommands.Create(folder), () => _localCommands.Create(folder), auditContext);
        }

        public async Task Create(System.Collections.Generic.IEnumerable<EditorFolderState> folders)
        {
            // The folders are materialized once, so the projection and the deferred delegates
            // enumerate the same folders.
            folders = folders.AsArray();
            var entities = folders.Select(e => e.Data).ToArray();
            var auditContext = new AuditContext<EditorFolder>(OperationMode.OnDemand, OperationType.Add, _editsFolderAudit, entities);
            await _flow.ProcessCommand(_editsFolderChanges, () => _editsFolderChanges.RegisterAdd(entities), () => _webCommands.Create(folders), () => _localCommands.Create(folders), auditContext);
        }

        public async Task Update(System.Collections.Generic.IEnumerable<EditorFolderState> folders)
        {
            folders = folders.AsArray();
            var entities = folders.Select(e => e.Data).ToArray();
            var auditContext = new AuditContext<EditorFolder>(OperationMode.OnDemand, OperationType.Update, _editsFolderAudit, entities);
            // Update records the same entity shape as Create, only through RegisterUpdate and
            // OperationType.Update.
            await _flow.ProcessCommand(_editsFolderChanges, () => _editsFolderChanges.RegisterUpdate(entities), () => _webCommands.Update(folders), () => _localCommands.Update(folders), auditContext);
        }

        public async Task Delete(System.Collections.Generic.IEnumerable<string> folderIds)
        {
            folderIds = folderIds.AsArray();
            // The delete audit records the ids, as there are no folder entities to build.
            var auditContext = new AuditContext<EditorFolder>(OperationMode.OnDemand, OperationType.Delete, _editsFolderAudit, folderIds.AsArray());
            await _flow.ProcessCommand(_editsFolderChanges, () => _editsFolderChanges.RegisterDelete(folderIds), () => _webCommands.Delete(folderIds), () => _localCommands.Delete(folderIds), auditContext);
        }

        public async Task SetParent(string folderId, string? parentId)
        {
            // Only Id and ParentFolder are set on the folder built here, so the recorded update
            // carries just the new parent, while the web and local calls get the raw ids. The
            // nullable parentId is turned into the folder reference by
            // DocumentRefFactory.CreateOrDefault.
            var folder = new EditorFolderState(new EditorFolder { Id = folderId, ParentFolder = DocumentRefFactory.CreateOrDefault(parentId) });
            var auditContext = new AuditContext<EditorFolder>(OperationMode.OnDemand, OperationType.Update, _editsFolderAudit, folder.Data);
            await _flow.ProcessCommand(_editsFolderChanges, () => _editsFolderChanges.RegisterUpdate(folder.Data), () => _webCommands.SetParent(folderId, parentId), () => _localCommands.SetParent(folderId, parentId), auditContext);
        }
        #endregion
    }
}
