/*
 * Builds the DataSynchronizer instances for four entity kinds: slides, application data, text
 * overlays and tagging templates. Each synchronizer's delegate reads every locally stored entity
 * that has pending changes through offline.TryQuery. It stops when that query fails or finds
 * nothing, and otherwise hands the changed groups to SyncToOnline. SyncToOnline receives callbacks
 * that fetch the server copy of a group, create, update or delete it, plus the online and offline
 * services. Two private helpers resolve the server copy of a text overlay or an editor clip from
 * the string key of a change group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using LanvaLix.Config;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    internal static partial class DataSynchronizerFactory
    {
        /// <summary>
        /// Slides have no server copy to fetch, since the fetch callback yields a null entity. Both
        /// added and changed slides go through CreateImageSlide, each time wrapping the entity's
        /// Data bytes in a new MemoryStream, and a delete completes without a call.
        /// </summary>
        internal static DataSynchronizer<SlideDataEntity> BuildDataSynchronizerStep1(
            IOffline offline,
            IChangesFilter<SlideDataEntity> changesFilter,
            IPermanentStore<SlideDataEntity> permStore,
            IChangesStore<SlideDataEntity> changeStore,
            IAuditStore<SlideDataEntity> auditStore,
            IDataClipsCommands webCommands,
            IOnline online)
        {
            return new DataSynchronizer<SlideDataEntity>(async cancellation =>
            {
                var getChangedEntitiesResult = await offline.TryQuery(async () => await changesFilter.GetAll(g => g.HasChanges));
                // SuccessAndAnyChanges gates reading Result, so SyncToOnline only ever receives a
                // successful, non-empty set of changes.
                if (!getChangedEntitiesResult.SuccessAndAnyChanges())
                    return;

                var changedEntities = getChangedEntitiesResult.Result;

                await SyncToOnline(changedEntities, permStore, changeStore, auditStore,
                    changeGroup => Task.FromResult<SlideDataEntity>(null),
                    async addedEntity => await webCommands.CreateImageSlide(
                        new CustomerClipState(addedEntity.Clip), addedEntity.FullName, new System.IO.MemoryStream(addedEntity.Data)),
                    async changedEntity => await webCommands.CreateImageSlide(
                        new CustomerClipState(changedEntity.Clip), changedEntity.FullName, new System.IO.MemoryStream(changedEntity.Data)),
                    deletedKey => Task.CompletedTask,
                    online, offline);
            });
        }

        /// <summary>
        /// Application data uses the SyncToOnline form that takes only a fetch callback and one
        /// write callback, SetApplicationData, instead of separate create, update and delete
        /// callbacks.
        /// </summary>
        internal static DataSynchronizer<ApplicationDataEntity> BuildDataSynchronizerStep2(
            IOffline offline,
            ChangesFilter<ApplicationDataEntity> changesFilter,
            IPermanentStore<ApplicationDataEntity> permStore,
            IChangesStore<ApplicationDataEntity> changeStore,
            IAuditStore<ApplicationDataEntity> auditStore,
            IDataApplicationStorageProvider webProvider,
            IDataApplicationStorageCommands webCommands,
            IOnline online)
        {
            return new DataSynchronizer<ApplicationDataEntity>(async cancellation =>
            {
                var getChangedEntitiesResult = await offline.TryQuery(async () => await changesFilter.GetAll(g => g.HasChanges));
                if (!getChangedEntitiesResult.SuccessAndAnyChanges())
                    return;

                var changedEntities = getChangedEntitiesResult.Result;

                await SyncToOnline(changedEntities, permStore, changeStore, auditStore,
                    async changeGroup => {
                        // The group key identifies the application data on the server, and this is
                        // the only fetch here that passes the synchronizer's cancellation token
                        // besides the tagging template fetch.
                        var appDataEntity = await webProvider.GetApplicationData(changeGroup.Key, cancellation);
                        // Each pending change in the group gets the server's AppStorageId stamped
                        // onto its entity, so the local entities carry the server-assigned storage
                        // id.
                        foreach (var entityChange in changeGroup.Value)
                        {
                            entityChange.Entity.AppStorageId = appDataEntity.AppStorageId;
                        }
                        return appDataEntity;
                    },
                    async entity => await webCommands.SetApplicationData(entity),
                    online, offline);
            });
        }

        /// <summary>
        /// Text overlays are resolved through GetTextOverlayEntity, because their keys can point
        /// into a template or an event tag. Create and update send a TextOverlayState built from
        /// the entity, and delete sends only the key.
        /// </summary>
        internal static DataSynchronizer<TextOverlay> BuildDataSynchronizerStep3(
            IOffline offline,
            ChangesFilter<TextOverlay> changesFilter,
            IPermanentStore<TextOverlay> permStore,
            IChangesStore<TextOverlay> changeStore,
            IAuditStore<TextOverlay> auditStore,
            IDataTextOverlaysProvider webProvider,
            ITextOverlaysCommands webCommands,
            IOnline online)
        {
            return new DataSynchronizer<TextOverlay>(async cancellation =>
            {
                var getChangedEntitiesResult = await offline.TryQuery(async () => await changesFilter.GetAll(g => g.HasChanges));
                if (!getChangedEntitiesResult.SuccessAndAnyChanges())
                    return;

                var changedEntities = getChangedEntitiesResult.Result;

                await SyncToOnline(changedEntities, permStore, changeStore, auditStore,
                    async changeGroup => await GetTextOverlayEntity(webProvider, changeGroup),
                    async entity => await webCommands.Create(new TextOverlayState(entity)),
                    async entity => await webCommands.Update(new TextOverlayState(entity)),
                    async entityKey => await webCommands.Delete(entityKey),
                    online, offline);
            });
        }

        /// <summary>
        /// Tagging templates map directly: fetch by key with cancellation, then CreateTemplate,
        /// UpdateTemplate or RemoveTemplate.
        /// </summary>
        internal static DataSynchronizer<TaggingTemplate> BuildDataSynchronizerStep4(
            IOffline offline,
            IChangesFilter<TaggingTemplate> changesFilter,
            IPermanentStore<TaggingTemplate> permStore,
            IChangesStore<TaggingTemplate> changeStore,
            IAuditStore<TaggingTemplate> auditStore,
            IDataEventTagsProvider webProvider,
            IEventTagsCommands webCommands,
            IOnline online)
        {
            return new DataSynchronizer<TaggingTemplate>(async cancellation =>
            {
                var getChangedEntitiesResult = await offline.TryQuery(async () => await changesFilter.GetAll(g => g.HasChanges));
                if (!getChangedEntitiesResult.SuccessAndAnyChanges())
                    return;

                var changedEntities = getChangedEntitiesResult.Result;

                await SyncToOnline(changedEntities, permStore, changeStore, auditStore,
                    async changeGroup => await webProvider.GetTemplate(changeGroup.Key, cancellation),
                    async newTemplate => await webCommands.CreateTemplate(newTemplate),
                    async changedTemplate => await webCommands.UpdateTemplate(changedTemplate),
                    async entityKey => await webCommands.RemoveTemplate(entityKey),
                    online, offline);
            });
        }

        /// <summary>
        /// The key format decides the source. A key that parses as a TaggingTemplateId returns the
        /// template's overlay at Index. A key that parses as an EventTagTextOverlayId returns the
        /// event tag's overlay, possibly aligned with its parent template. Any other key is looked
        /// up directly as a standalone overlay.
        /// </summary>
        private static async Task<TextOverlay> GetTextOverlayEntity(
            IDataTextOverlaysProvider webProvider,
            KeyValuePair<string, ChangeSet<TextOverlay>> changeGroup)
        {
            if (TaggingTemplateId.TryParse(changeGroup.Key, out var templateTextOverlayId))
            {
                var template = await webProvider.GetTemplate(templateTextOverlayId.EditableId);
                return template.GetTextOverlay(templateTextOverlayId.Index);
            }
            else if (EventTagTextOverlayId.TryParse(changeGroup.Key, out var eventTagTextOverlayId))
            {
                var eventTag = await webProvider.GetEventTag(eventTagTextOverlayId.EventTagId);

                // This overlay object is the one returned, so the template values copied below
                // change it in place.
                var top = eventTag.TextOverlays[eventTagTextOverlayId.IndexPosition];

                var parentTemplateId = eventTag.TaggingTemplateIdRef;
                // The parent reference stores its index as a string, and int.Parse throws a
                // FormatException if it is not numeric.
                var templateIndex = int.Parse(parentTemplateId.IndexPosition);

                ITemplate parentTemplate = null;

                // A missing parent template (EntityNotFound) is tolerated and leaves
                // parentTemplate null, so the event tag's own overlay is returned unchanged; any
                // other AppException code is rethrown.
                try
                {
                    parentTemplate = await webProvider.GetTemplate(parentTemplateId.TemplateId);
                }
                catch (AppException ex)
                {
                    if (ex.Code != AppExceptionCodes.EntityNotFound)
                        throw;
                }

                // Temporary-tag templates are never used as a source for text or position.
                if (parentTemplate != null && parentTemplate.Type != TaggingTemplateKind.TemporaryTag)
                {
                    var templateTextOverlay = parentTemplate.GetTextOverlay(templateIndex);
                    // Text and position are copied from the template only when it has an overlay
                    // at that index and its Enabled flag matches the event tag's overlay. For
                    // example, an enabled template overlay paired with a disabled event-tag
                    // overlay leaves the event tag's values as they are.
                    if (templateTextOverlay != null
                        && templateTextOverlay.Enabled == eventTag.TextOverlays[eventTagTextOverlayId.IndexPosition].Enabled)
                    {
                        top.TextTag = templateTextOverlay.TextTag;
                        top.Position = (TextOverlayPosition)templateTextOverlay.Position;
                    }
                }

                return top;
            }
            else
            {
                return await webProvider.GetTextOverlay(changeGroup.Key);
            }
        }

        /// <summary>
        /// A key starting with '!' creates a new clip from the first pending change's entity. A key
        /// containing a space adds a slide from that entity, and any other key fetches the existing
        /// clip. The first two cases need at least one change in the group, because First() throws
        /// on an empty sequence.
        /// </summary>
        private static async Task<EditorClipEntity> GetEditorClipEntity(
            IDataClipsProvider webProvider,
            KeyValuePair<string, ChangeSet<EditorClipEntity>> changeGroup)
        {
            CustomerClip customerClip;

            if (changeGroup.Key.StartsWith('!'))
            {
                customerClip = await webProvider.CreateClip(new CustomerClipState(changeGroup.Value.First().Entity));
            }
            else if (changeGroup.Key.Contains(' '))
            {
                customerClip = await webProvider.AddSlide(new CustomerClipState(changeGroup.Value.First().Entity));
            }
            else
            {
                customerClip = await webProvider.Get(changeGroup.Key);
            }
            return customerClip.ToOfflineEntity();
        }
    }
}
