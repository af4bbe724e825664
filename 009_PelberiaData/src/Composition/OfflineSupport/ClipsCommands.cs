/*
 * Combines a local and a web implementation of the clip commands behind one interface, so that
 * each clip operation goes through IFlow. Every method turns its input into entities and wraps
 * them in an on-demand AuditContext. It then hands ProcessCommand the matching change store and
 * three delegates: one registers the pending change, one calls the web implementation and one
 * calls the local one. Clips, clip order and slide data each have their own change store and audit
 * store.
 */
using DynamicData.Kernel;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport
{
    internal class ClipsCommands : IDataClipsCommands
    {
        private readonly IDataClipsCommands _localCommands;
        private readonly IDataClipsCommands _webCommands;
        private readonly IChangesStore<EditorClipEntity> _clipChanges;
        private readonly IAuditStore<EditorClipEntity> _clipAudit;
        private readonly IChangesStore<ClipsOrderEntity> _orderChanges;
        private readonly IAuditStore<ClipsOrderEntity> _orderAudit;
        private readonly IChangesStore<SlideDataEntity> _slideDataChanges;
        private readonly IAuditStore<SlideDataEntity> _slideDataAudit;
        private readonly IFlow _flow;

        /// <summary>
        /// The six stores are created once from the two factories, one change store and one audit
        /// store each for clips, clip order and slide data. Every call on this instance reuses
        /// them.
        /// </summary>
        public ClipsCommands(IDataClipsCommands localCommands, IDataClipsCommands webCommands, IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IFlow flow)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            _flow = flow ?? throw new ArgumentNullException(nameof(flow));
            _clipChanges = changesStoreFactory.CreateEditorClipChangeStore();
            _clipAudit = auditStoreFactory.CreateEditorClipAuditStore();
            _orderChanges = changesStoreFactory.CreateClipsOrderChangesStore();
            _orderAudit = auditStoreFactory.CreateClipsOrderAuditStore();
            _slideDataChanges = changesStoreFactory.CreateSlideDataChangesStore();
            _slideDataAudit = auditStoreFactory.CreateSlideDataAuditStore();
        }

        #region IDataClipsCommands

        public async Task Create(CustomerClipState clip)
        {
            // A single entity is built from the clip's Data and recorded, while the web and local
            // calls still receive the original CustomerClipState.
            var entity = new EditorClipEntity(clip.Data);
            var auditContext = new AuditContext<EditorClipEntity>(OperationMode.OnDemand, OperationType.Add, _clipAudit, entity);
            await _flow.ProcessCommand(_clipChanges, () => _clipChanges.RegisterAdd(entity), () => _webCommands.Create(clip), () => _localCommands.Create(clip), auditContext);
        }

        public async Task Create(System.Collections.Generic.IEnumerable<CustomerClipState> clips)
        {
            // AsArray materializes the sequence once. The entity projection and the three
            // delegates, which may run later inside ProcessCommand, all see the same clips, and
            // the source is not enumerated again.
            clips = clips.AsArray();
            var entities = clips.Select(e => new EditorClipEntity(e.Data)).ToArray();
            var auditContext = new AuditContext<EditorClipEntity>(OperationMode.OnDemand, OperationType.Add, _clipAudit, entities);
            await _flow.ProcessCommand(_clipChanges, () => _clipChanges.RegisterAdd(entities), () => _webCommands.Create(clips), () => _localCommands.Create(clips), auditContext);
        }

        public async Task CreateImageSlide(CustomerClipState clip, string fullName, System.IO.Stream imageData)
        {
            // The clip goes through its own Create flow and is awaited before the image is read,
            // so the slide data is registered as a separate change after the clip's add.
            await Create(clip);

            // The stream is read into bytes once; the web call and the local call each get a
            // fresh MemoryStream over those bytes.
            var data = await imageData.ReadBytes();
            // The slide data entity is keyed by the clip's SlideID and carries the raw bytes, the
            // clip data and the file name.
            var slideDataEntity = new SlideDataEntity(clip.Data.CustomerClip.SlideID, data, clip.Data, fullName);
            var auditContext = new AuditContext<SlideDataEntity>(OperationMode.OnDemand, OperationType.Add, _slideDataAudit, slideDataEntity);
            await _flow.ProcessCommand(_slideDataChanges, () => _slideDataChanges.RegisterAdd(slideDataEntity), () => _webCommands.CreateImageSlide(clip, fullName, new System.IO.MemoryStream(data)), () => _localCommands.CreateImageSlide(clip, fullName, new System.IO.MemoryStream(data)), auditContext);
        }

        public async Task Update(System.Collections.Generic.IEnumerable<CustomerClipState> clips)
        {
            clips = clips.AsArray();
            var entities = clips.Select(e => new EditorClipEntity(e.Data)).ToArray();
            var auditContext = new AuditContext<EditorClipEntity>(OperationMode.OnDemand, OperationType.Update, _clipAudit, entities);
            await _flow.ProcessCommand(_clipChanges, () => _clipChanges.RegisterUpdate(entities), () => _webCommands.Update(clips), () => _localCommands.Update(clips), auditContext);
        }

        public async Task Delete(System.Collections.Generic.IEnumerable<string> clipIds)
        {
            clipIds = clipIds.AsArray();
            // A delete has no entities to build, so the audit context is given the ids themselves.
            var auditContext = new AuditContext<EditorClipEntity>(OperationMode.OnDemand, OperationType.Delete, _clipAudit, clipIds.AsArray());
            await _flow.ProcessCommand(_clipChanges, () => _clipChanges.RegisterDelete(clipIds), () => _webCommands.Delete(clipIds), () => _localCommands.Delete(clipIds), auditContext);
        }

        public async Task Reorder(string editId, System.Collections.Generic.IDictionary<string, uint> clipsOrder)
        {
            // The audit and the change store each get their own ClipsOrderEntity, with the same
            // EditId and the same dictionary instance.
            var auditContext = new AuditContext<ClipsOrderEntity>(OperationMode.OnDemand, OperationType.Update, _orderAudit, new ClipsOrderEntity
            {
                EditId = editId,
                ClipsOrder = clipsOrder,
            });
            await _flow.ProcessCommand(_orderChanges, () =>
            {
                var change = _orderChanges.RegisterUpdate(new ClipsOrderEntity
                {
                    EditId = editId,
                    ClipsOrder = clipsOrder
                });
                // KeepOnlyLastChange runs after the register call, with a predicate on EditId, so
                // the change just registered is the last one matching this edit. That change is
                // returned as the delegate's result.
                _orderChanges.KeepOnlyLastChange(c => c.Entity.EditId == editId);
                return change;
            }, () => _webCommands.Reorder(editId, clipsOrder), () => _localCommands.Reorder(editId, clipsOrder), auditContext);
        }

        public async Task SetIsFlagged(System.Collections.Generic.IEnumerable<CustomerClipState> clips, bool isFlagged)
        {
            clips = clips.AsArray();
            // The recorded entities are built from each clip's Data, and the isFlagged value goes
            // only to the web and local calls.
            var entities = clips.Select(e => new EditorClipEntity(e.Data)).ToArray();
            var auditContext = new AuditContext<EditorClipEntity>(OperationMode.OnDemand, OperationType.Update, _clipAudit, entities);
            await _flow.ProcessCommand(_clipChanges, () => _clipChanges.RegisterUpdate(entities), () => _webCommands.SetIsFlagged(clips, isFlagged), () => _localCommands.SetIsFlagged(clips, isFlagged), auditContext);
        }
        #endregion
    }
}
