/*
 * Builds the command objects the editor uses to read and write its data, either against the web
 * service alone or with a local store layered in for offline work. Each setup step replaces the
 * public command properties with a new object that wraps the previous value. Those properties are
 * the shared state, so the steps must run in the order the two factory methods use, starting with
 * the web commands. The change-stream step also creates Rx subjects and exposes them as
 * observables, some also as observers for outside code. Virtual hooks let a derived type swap
 * store factories and add its own setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Pelberia.Api.Commands;
using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Client;
using Pelberia.Client.Data.Composition.OfflineSupport.Commands;
using Pelberia.Client.Data.Composition.WebCommandsDecorators;
using Pelberia.Client.Data.OfflineSupport;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.CommandsDecorators;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Commands;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Web;
using Pelberia.Data.Web.Commands;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Data.Composition
{
    /// <summary>
    /// Sets up <see cref="Synergy.Data.Commands"/> for usage by composing <see cref="Synergy.Data.Web"/> and <see cref="Synergy.Data.Local"/> commands.
    /// </summary>
    public partial class DataAggregator : IDataAggregator
    {
        /// <inheritdoc/>
        public IDataApplicationStorageCommands ApplicationStorage { get; private set; }

        /// <inheritdoc/>
        public IDataEditsCommands Edits { get; private set; }

        /// <inheritdoc/>
        public IDataClipsCommands Clips { get; private set; }

        /// <inheritdoc/>
        public IDataCommonCommands Common { get; private set; }

        /// <inheritdoc/>
        public IDataSecurityCommands Security { get; private set; }

        /// <inheritdoc/>
        public ITextOverlaysCommands TextOverlays { get; private set; }

        /// <inheritdoc/>
        public IEventTagsCommands EventTags { get; private set; }

        /// <inheritdoc/>
        public IDataAssetsCommands Assets { get; private set; }

        /// <inheritdoc/>
        public IDataGenericItemsCommands GenericItems { get; private set; }

        /// <inheritdoc/>
        public IDataChatMessagesCommands ChatMessages { get; private set; }

        /// <inheritdoc/>
        public IDataLocalCaptureEventsCommands LocalCaptureEvents { get; private set; }

        /// <inheritdoc/>
        public IDataPracticeSessionsCommands PracticeSessions { get; private set; }

        /// <inheritdoc/>
        public IDataEditorFoldersCommands EditorFolders { get; private set; }

        /// <inheritdoc/>
        public IDataExternalAssetCommands ExternalAssets { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerClipState> ClipChanges { get; private set; }

        /// <inheritdoc/>
        public IObserver<CustomerClipState> ClipChangesObserver { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerClipOperation> ClipArrangementChanges { get; private set; }

        /// <inheritdoc/>
        public IObserver<CustomerClipOperation> ClipArrangementChangesObserver { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerEditState> EditChanges { get; private set; }

        /// <inheritdoc/>
        public IObserver<CustomerEditState> EditChangesObserver { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerEditOperation> EditArrangementChanges { get; private set; }

        /// <inheritdoc/>
        public IObserver<CustomerEditOperation> EditArrangementChangesObserver { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerClipState> ClipWrites { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerClipOperation> ClipArrangementWrites { get; private set; }

        /// <inheritdoc/>
        public IObservable<CustomerEditState> EditWrites { get; private set; }

        /// <inheritdoc/>
        public IObservable<TextOverlayState> TextOverlaysChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<EventTagOperation> EventTagsChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<TemplateOperation> TemplateChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<PracticeSessionChangeRef> PracticeSessionChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<ClipWatchedEntity[]> ClipWatchedChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<EditorFolderState> EditorFolderChanges { get; private set; }

        /// <inheritdoc/>
        public IObservable<ChatMessage> ChatMessageChanges { get; private set; }

        /// <inheritdoc/>
        public IObserver<ChatMessage> ChatMessageChangesObserver { get; private set; }

        public static DataAggregator DataCommandsOnline(
            IUserContext userContext,
            IClientFactory clientFactory,
            IEditorExternalAssetClientFactory editorExternalAssetClientFactory,
            IModelStateVersioner modelStateVersioner,
            IOnline online
            )
        {
            // Online-only mode has no data preparators that fill in ids, so the web commands are
            // told that ids come from the service.
            const bool relyOnServiceGeneratedIds = true;

            // Each call wraps what the previous one left in the properties, so the layers end up
            // with the web commands innermost and the deleted-clip decorator outermost on Clips.
            // SetupWebCommands must come first because every later step expects the properties to
            // be non-null.
            return new DataAggregator()
                .SetupWebCommands(userContext, clientFactory, editorExternalAssetClientFactory, online, relyOnServiceGeneratedIds)
                .DecorateWithVersioning(modelStateVersioner)
                .DecorateWithChangeSubscriptions(modelStateVersioner)
                .DecorateWithUpdateAfterDeletePrevention()
                ;
        }

        public static DataAggregator DataCommandsWithOfflineSupport(
            IUserContext userContext,
            IClientFactory clientFactory,
            IEditorExternalAssetClientFactory externalAssetClientFactory,
            ILocalDatabaseFactory localDatabaseFactory,
            IdFactory idFactory,
            IdSelector idSelector,
            IModelStateVersioner modelStateVersioner,
            IOnline online,
            IOffline offline,
            IFlow flow
            )
        {
            // The instance is created here and then filled by the protected static pipeline, which
            // returns nothing; the same object is returned.
            var aggregator = new DataAggregator();
            SetupOfflineSupport(aggregator, userContext, clientFactory, externalAssetClientFactory, localDatabaseFactory, idFactory, idSelector, modelStateVersioner, online, offline, flow);
            return aggregator;
        }


        /// <summary>
        /// Takes an existing instance rather than creating one so a derived type can pass its own
        /// object and have its overrides of the virtual store-factory and hook methods used while
        /// the chain runs.
        /// </summary>
        protected static void SetupOfflineSupport(
            DataAggregator aggregator,
            IUserContext userContext,
            IClientFactory clientFactory,
            IEditorExternalAssetClientFactory externalAssetClientFactory,
            ILocalDatabaseFactory localDatabaseFactory,
            IdFactory idFactory,
            IdSelector idSelector,
            IModelStateVersioner modelStateVersioner,
            IOnline online,
            IOffline offline,
            IFlow flow
            )
        {
            // With offline support, ids are produced on the client by DecorateWithDataPreparators
            // through the id factory, so the web commands are told not to expect service-made ids.
            const bool relyOnServiceGeneratedIds = false;

            // Order matters: the offline step wraps the web commands, and versioning and change
            // streams wrap the offline composition. Preconditions then reject empty ids, and the
            // preparators that fill those ids are applied after them, so they form the layer
            // outside the checks. The return value of the chain is ignored and the passed-in
            // aggregator stays the result.
            aggregator
                .SetupWebCommands(userContext, clientFactory, externalAssetClientFactory, online, relyOnServiceGeneratedIds)
                .SetupOfflineSupport(userContext, localDatabaseFactory, idFactory, idSelector, online, offline, flow)
                .DecorateWithVersioning(modelStateVersioner)
                .DecorateWithChangeSubscriptions(modelStateVersioner)
                .DecorateWithPreconditions(localDatabaseFactory, idFactory, idSelector, offline)
                .DecorateWithDataPreparators(userContext, idFactory)
                .DecorateWithUpdateAfterDeletePrevention()
                ;
        }

        /// <summary>
        /// Assigns a fresh web-backed object to every command property and overwrites any earlier
        /// value, so it has to be the first step of both pipelines.
        /// </summary>
        private DataAggregator SetupWebCommands(
            IUserContext userContext,
            IClientFactory webClientFactory,
            IEditorExternalAssetClientFactory editorExternalAssetClientFactory,
            IOnline online,
            bool relyOnServiceGeneratedIds
            )
        {
            // Each invocation asks the factory for an authenticated client for the current user.
            // Checking the token before and after lets a cancel that arrives while the client is
            // being fetched end in OperationCanceledException instead of returning the client.
            Func<CancellationToken, ISynergyClient> webClientProvider = (cancellation) =>
            {
                cancellation.ThrowIfCancellationRequested();
                var client = webClientFactory.GetAuthenticatedClient(userContext);
                cancellation.ThrowIfCancellationRequested();
                return client;
            };
            // Links the caller's token with the token produced by the online object, so a request
            // stops when either the caller cancels or the online side signals cancellation.
            Func<CancellationToken, CancellationToken> withOnlineCancellation = (manualCancellation) => CancellationTokenSource.CreateLinkedTokenSource(manualCancellation, online.CancellationTokenSourceFactory()).Token;
            // Ignores the token it is given and always hands back the same factory passed in to
            // this method.
            Func<CancellationToken, IEditorExternalAssetClientFactory> editorExternalAssetClientFactoryProvider = (manualCancellation) => editorExternalAssetClientFactory;
            // Application storage also gets the user context and a fixed application id in
            // addition to the shared client provider and cancellation linking.
            ApplicationStorage = new WebApplicationStorageCommands(webClientProvider, relyOnServiceGeneratedIds,  userContext, LanvaLix.Config.ApplicationId.PelberiaEditor, withOnlineCancellation);
            Clips = new WebClipsCommands(webClientProvider, relyOnServiceGeneratedIds,  withOnlineCancellation);
            Common = new WebCommonCommands(webClientProvider, relyOnServiceGeneratedIds,  withOnlineCancellation);
            Edits = new WebEditsCommands(webClientProvider, relyOnServiceGeneratedIds,  withOnlineCancellation);
            TextOverlays = new WebTextOverlaysCommands(webClientProvider, relyOnServiceGeneratedIds, withOnlineCancellation);
            EventTags = new WebEventTagsCommands(webClientProvider, relyOnServiceGeneratedIds,  withOnlineCancellation);
            Assets = new WebAssetsCommands(webClientProvider, relyOnServiceGeneratedIds, withOnlineCancellation);
            LocalCaptureEvents = new WebLocalCaptureEventsCommands(webClientProvider, relyOnServiceGeneratedIds, withOnlineCancellation);
            PracticeSessions = new WebPracticeSessionsCommands(webClientProvider, relyOnServiceGeneratedIds, withOnlineCancellation);
            // GenericItems, Security and ChatMessages are built without the id flag and take only
            // the client provider and cancellation linking.
            GenericItems = new WebGenericItemsCommands(webClientProvider, withOnlineCancellation);
            EditorFolders = new WebEditorFoldersCommands(webClientProvider, relyOnServiceGeneratedIds, withOnlineCancellation);
            // External assets use their own client factory and get neither the authenticated web
            // client nor the online-linked cancellation.
            ExternalAssets = new WebExternalAssetCommands(editorExternalAssetClientFactoryProvider);
            Security = new WebSecurityCommands(webClientProvider, withOnlineCancellation);
            ChatMessages = new WebChatMessagesCommands(webClientProvider, withOnlineCancellation);
            return this;
        }

        /// <summary>
        /// Rebuilds the command properties as a combination of a local store-backed command and the
        /// web command already in place. The web commands are wrapped first so the remote half of
        /// each combination records changes in the changes store.
        /// </summary>
        protected DataAggregator SetupOfflineSupport(
            IUserContext userContext,
            ILocalDatabaseFactory localDatabaseFactory,
            IdFactory idFactory,
            IdSelector idSelector,
            IOnline online,
            IOffline offline,
            IFlow flow
            )
        {
            // The offline object is initialised with the database factory and user before any
            // store factory is created from the same database factory.
            offline.Initialize(localDatabaseFactory, userContext);
            // Both factories come from virtual methods, so a derived type can substitute its own
            // stores for every command built below.
            var permanentStoreFactory = GetPermanentStoreFactory(localDatabaseFactory);
            var changesStoreFactory = GetChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);
            // One audit store factory is shared by all combined commands that take one.
            var auditFactory = new AuditStoreFactory(localDatabaseFactory, idSelector);

            // We need to decorate the remote web commands to track offline-changes, so we can build the playlists, when
            // the changes are uploaded.
            Edits = new EditsWebCommandsDecorator(Edits, changesStoreFactory);
            // Only these eight command sets get the change-tracking web decorator;
            // ApplicationStorage, Common, PracticeSessions, EditorFolders, ExternalAssets and
            // Security keep their plain web commands.
            Clips = new ClipsWebCommandsDecorator(Clips, changesStoreFactory);
            TextOverlays = new TextOverlaysWebCommandsDecorator(TextOverlays, changesStoreFactory);
            Assets = new AssetsWebCommandsDecorator(Assets, changesStoreFactory);
            EventTags= new EventTagsWebCommandsDecorator(EventTags, changesStoreFactory);
            LocalCaptureEvents = new LocalCaptureEventsWebCommandsDecorator(LocalCaptureEvents, changesStoreFactory);
            GenericItems = new GenericItemsWebCommandsDecorator(GenericItems, changesStoreFactory);
            ChatMessages = new ChatMessagesWebCommandsDecorator(ChatMessages, changesStoreFactory);

            IDataApplicationStorageCommands localApplicationStorage = new LocalApplicationStorageCommands(permanentStoreFactory);
            // The combined command receives the local command, the current web-backed value of the
            // property, the changes store, the audit store and the flow object; most of the pairs
            // below follow this shape.
            ApplicationStorage = new ApplicationStorageCommands(localApplicationStorage, ApplicationStorage, changesStoreFactory, auditFactory, flow);

            var localCommonCommands = new LocalCommonCommands(permanentStoreFactory);
            // Common also takes both the online and the offline objects.
            Common = new CommonCommands(localCommonCommands, Common, changesStoreFactory, auditFactory, online, offline, flow);

            var localClipsCommands = new LocalClipsCommands(permanentStoreFactory);
            Clips = new ClipsCommands(localClipsCommands, Clips, changesStoreFactory, auditFactory, flow);

            var localEditsCommands = new LocalEditsCommands(permanentStoreFactory);
            // Edits takes the online object in addition to the flow object.
            Edits = new EditsCommands(localEditsCommands, Edits, changesStoreFactory, auditFactory, online, flow);

            var localTextOverlaysCommands = new LocalTextOverlaysCommands(permanentStoreFactory);
            TextOverlays = new TextOverlaysCommands(localTextOverlaysCommands, TextOverlays, changesStoreFactory, auditFactory, flow);

            var localLocalCaptureEventsCommands = new LocalLocalCaptureEventsCommands(permanentStoreFactory);
            LocalCaptureEvents = new LocalCaptureEventsCommands(localLocalCaptureEventsCommands, LocalCaptureEvents, changesStoreFactory, auditFactory, flow);

            var localAssetsCommands = new LocalAssetsCommands(permanentStoreFactory);
            Assets = new AssetsCommands(localAssetsCommands, Assets, changesStoreFactory, auditFactory, flow);

            var localEventTagsCommands = new LocalEventTagsCommands(permanentStoreFactory);
            EventTags = new EventTagsCommands(localEventTagsCommands, EventTags, changesStoreFactory, auditFactory, flow);

            var localPracticeSessionsCommands = new LocalPracticeSessionsCommands(permanentStoreFactory);
            // PracticeSessions takes the online object and no flow object.
            PracticeSessions = new PracticeSessionsCommands(localPracticeSessionsCommands, PracticeSessions, changesStoreFactory, auditFactory, online);

            var localGenericItemsCommands = new LocalGenericItemCommands(permanentStoreFactory);
            GenericItems = new GenericItemsCommands(localGenericItemsCommands, GenericItems, changesStoreFactory, auditFactory, flow);

            var localEditorFoldersCommands = new LocalEditorFoldersCommands(permanentStoreFactory);
            EditorFolders = new EditorFoldersCommands(localEditorFoldersCommands, EditorFolders, changesStoreFactory, auditFactory, flow);

            var localExternalAssetCommands = new LocalExternalAssetCommands();
            // External assets have no local store, changes store or audit store; the local part is
            // built without arguments and the combination only gets the online object.
            ExternalAssets = new Pelberia.Client.Data.Composition.OfflineSupport.Commands.ExternalAssetCommands(localExternalAssetCommands, ExternalAssets, online);

            var localChatMessagesCommands = new LocalChatMessagesCommands(permanentStoreFactory);
            ChatMessages = new ChatMessagesCommands(localChatMessagesCommands, ChatMessages, changesStoreFactory, auditFactory, flow);

            // Runs after every property has been replaced, so an override sees the final offline
            // composition and can wrap or replace any of it using the same permanent store
            // factory.
            SetupOfflineSupportInternal(userContext, permanentStoreFactory);

            return this;
        }

        /// <summary>
        /// Empty by default; the hook for derived types to add more offline setup.
        /// </summary>
        protected virtual void SetupOfflineSupportInternal(IUserContext userContext, IPermanentStoreFactory permanentStoreFactory)
        {
        }

        /// <summary>
        /// Default store factory over the local database; derived types may return another
        /// implementation.
        /// </summary>
        protected virtual IPermanentStoreFactory GetPermanentStoreFactory(ILocalDatabaseFactory localDatabaseFactory)
        {
            return new PermanentStoreFactory(localDatabaseFactory);
        }

        /// <summary>
        /// Default changes store factory using the shared id factory and id selector; overridable
        /// like the permanent store factory.
        /// </summary>
        protected virtual IChangesStoreFactory GetChangesStoreFactory(ILocalDatabaseFactory localDatabaseFactory, IdFactory idFactory, IdSelector idSelector)
        {
            return new ChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);
        }

        /// <summary>
        /// Clips are registered with the versioner keyed by CustomerClip.Id and edits by Data.Id.
        /// Every state passed through the versioning decorators has its Version raised by one
        /// before the versioner records it; for example, a clip arriving with Version 3 is recorded
        /// as 4.
        /// </summary>
        private DataAggregator DecorateWithVersioning(IModelStateVersioner modelStateVersioner)
        {
            modelStateVersioner.RegisterModel<CustomerClipState>(_ => _.Data.CustomerClip.Id);
            var versionClipDecorator = new ArgumentVisitor<CustomerClipState>((clip) =>
            {
                // The increment changes the state object itself, so the caller's instance carries
                // the new version afterwards.
                clip.Version++;
                modelStateVersioner.UpdateVersion(clip);
            });
            Clips = new ClipsCommandsDecorator(Clips, versionClipDecorator);

            modelStateVersioner.RegisterModel<CustomerEditState>(_ => _.Data.Id);
            var versionEditDecorator = new ArgumentVisitor<CustomerEditState>(edit =>
            {
                edit.Version++;
                modelStateVersioner.UpdateVersion(edit);
            });
            Edits = new EditsCommandsDecorator(Edits, versionEditDecorator);

            return this;
        }

        /// <summary>
        /// Installs argument checks that throw ArgumentException when required ids or references
        /// are empty, plus an async check that an edit's offline changes are synced before some
        /// edit operations proceed.
        /// </summary>
        private DataAggregator DecorateWithPreconditions(
            ILocalDatabaseFactory localDatabaseFactory,
            IdFactory idFactory,
            IdSelector idSelector,
            IOffline offline
        )
        {
            // Built directly rather than through the virtual factory methods, so an override of
            // those methods does not change the stores the playlist validator reads.
            var permanentStoreFactory = new PermanentStoreFactory(localDatabaseFactory);
            var changesStoreFactory = new ChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);
            var playlistContentValidator = new PlaylistContentValidator(permanentStoreFactory, changesStoreFactory, offline);

            // Used in the first clip slot: the clip's own id and its edit's id must both be
            // non-empty. A null Edit fails the second check through the null-conditional.
            var playlistArgumentAssertion = new ArgumentVisitor<CustomerClipState>((clip) =>
            {
                if (string.IsNullOrEmpty(clip.Data.CustomerClip.Id))
                {
                    throw new ArgumentException("`clip.Data.CustomerClip.Id` is empty");
                }

                if (string.IsNullOrEmpty(clip.Data.CustomerClip.Edit?.Id))
                {
                    throw new ArgumentException("`clip.Data.CustomerClip.Edit.Id` is empty");
                }
            });

            // Used in the second clip slot: requires a slide id and an edit id. The preparators
            // fill a missing slide id but never the edit id, so callers must set Edit.Id
            // themselves.
            var addClipArgumentAssertion = new ArgumentVisitor<CustomerClipState>((clip) =>
            {
                if (string.IsNullOrEmpty(clip.Data.CustomerClip.SlideID))
                {
                    throw new ArgumentException("`clip.Data.CustomerClip.SlideID` is empty");
                }

                if (string.IsNullOrEmpty(clip.Data.CustomerClip.Edit?.Id))
                {
                    throw new ArgumentException("`clip.Data.CustomerClip.Edit.Id` is empty");
                }
            });
            Clips = new ClipsPreCommandsDecorator(Clips, playlistArgumentAssertion, addClipArgumentAssertion);

            var playlistAssert = new ArgumentVisitor<CustomerEditState>((edit) =>
                {
                    // CanBeSaved is checked before any id, so an edit marked unsaveable is
                    // rejected even when all its ids are present.
                    if (!edit.CanBeSaved)
                    {
                        throw new ArgumentException("This edit should not be saved!");
                    }
                    if (string.IsNullOrEmpty(edit.Data.Id))
                    {
                        throw new ArgumentException("`edit.Data.Id` is empty");
                    }

                    if (string.IsNullOrEmpty(edit.Data.User?.Id))
                    {
                        throw new ArgumentException("`edit.Data.User.Id` is empty");
                    }

                    if (string.IsNullOrEmpty(edit.Data.Sport?.Id))
                    {
                        throw new ArgumentException("`edit.Data.Sport.Id` is empty");
                    }
                }
            );

            // Passed in the first edit slot, the same slot that receives the creator filler in
            // DecorateWithDataPreparators.
            var differentUserAssertion = new ArgumentVisitor<CustomerEditState>((edit) =>
            {
                if (string.IsNullOrEmpty(edit.Data.Creator?.Id))
                {
                    throw new ArgumentException("`edit.Data.Creator.Id` is empty");
                }
            });

            // Works with an edit id rather than a state object. PlaylistIsSynced returns a pair;
            // when its first item is false, the second item is passed into
            // OfflineChangesNotSyncedException.
            var addClipAndPlaylistAssert = new ArgumentAsyncVisitor<string>(async (editId) =>
            {
                var synced = await playlistContentValidator.PlaylistIsSynced(editId);
                if (!synced.Item1)
                {
                    throw new OfflineChangesNotSyncedException(synced.Item2);
                }
            });
            Edits = new EditsPreCommandsDecorator(Edits, differentUserAssertion, playlistAssert, addClipAndPlaylistAssert);

            var textOverlayAssert = new ArgumentVisitor<TextOverlayState>((textOverlay) =>
            {
                if (string.IsNullOrEmpty(textOverlay.Data.Id))
                {
                    throw new ArgumentException("`textOverlay.Id` is empty");
                }
                if (string.IsNullOrEmpty(textOverlay.Data.Clip?.Id))
                {
                    throw new ArgumentException("`textOverlay.Clip.Id` is empty");
                }
            });
            var imageOverlayAssert = new ArgumentVisitor<ImageOverlayEntity>((imageOverlay) =>
            {
                if (string.IsNullOrEmpty(imageOverlay.OverlayId))
                {
                    throw new ArgumentException("`imageOverlay.OverlayId` is empty");
                }
            });
            TextOverlays = new TextOverlaysPreCommandsDecorator(TextOverlays, textOverlayAssert, imageOverlayAssert);

            var eventTagOperationAssert = new ArgumentVisitor<EventTagOperation>((tagOp) =>
            {
                // Every tag in the operation is checked and the first one with an empty id stops
                // the whole operation.
                foreach (var eventTag in tagOp.Tags)
                {
                    if (string.IsNullOrEmpty(eventTag.Id))
                    {
                        throw new ArgumentException("`eventTag.Id` is empty");
                    }
                }
            });
            var templateOperationAssert = new ArgumentVisitor<TaggingTemplate>((template) =>
            {
                if (string.IsNullOrEmpty(template.Id))
                {
                    throw new ArgumentException("`template.Id` is empty");
                }
            });
            EventTags = new EventTagsPreCommandsDecorator(EventTags, eventTagOperationAssert, templateOperationAssert);

            var localCaptureEventAssert = new ArgumentVisitor<LanvaLix.Editor.LocalCaptureEvent>((localCaptureEvent) =>
            {
                if (string.IsNullOrEmpty(localCaptureEvent.Id))
                {
                    throw new ArgumentException("`localCaptureEvent.Id` is empty");
                }                
            });
            LocalCaptureEvents = new LocalCaptureEventsPreCommandsDecorator(LocalCaptureEvents, localCaptureEventAssert);

            var assetAssert = new ArgumentVisitor<LanvaLix.Assets.Asset>((asset) =>
            {
                if (string.IsNullOrEmpty(asset.Id))
                {
                    throw new ArgumentException("`asset.Id` is empty");
                }
            });
            Assets = new AssetsPreCommandsDecorator(Assets, assetAssert);
            
            var chatMessageAssert = new ArgumentVisitor<ChatMessage>((chatMessage) =>
            {
                if (string.IsNullOrEmpty(chatMessage.Id))
                {
                    throw new ArgumentException("`chatMessage.Id` is empty");
                }
                if (string.IsNullOrEmpty(chatMessage.EditId))
                {
                    throw new ArgumentException("`chatMessage.EditId` is empty");
                }
                if (string.IsNullOrEmpty(chatMessage.ClipId))
                {
                    throw new ArgumentException("`chatMessage.ClipId` is empty");
                }
            });
            ChatMessages = new ChatMessagesPreCommandsDecorator(ChatMessages, chatMessageAssert);

            return this;
        }

        private DataAggregator DecorateWithDataPreparators(
            IUserContext userContext,
            IdFactory idFactory
        )
        {
            // The ?? operators replace only null values: an empty string id stays empty and is
            // then rejected by the precondition layer. Updated is overwritten on every pass, and a
            // null tag list is treated as empty.
            var playlistIdGenerator = new ArgumentVisitor<CustomerClipState>((clip) =>
            {
                clip.Data.CustomerClip.Id = clip.Data.CustomerClip.Id ?? idFactory.CreateId();
                clip.Data.CustomerClip.Updated = DateTime.UtcNow;
                foreach (var tag in clip.Data.Tags ?? new List<EventTag>())
                {
                    tag.Id = tag.Id ?? idFactory.CreateId();
                }
            });

            var libraryClipIdGenerator = new ArgumentVisitor<CustomerClipState>((clip) =>
            {
                // Slide ids are made with a new GUID string rather than the id factory.
                clip.Data.CustomerClip.SlideID = clip.Data.CustomerClip.SlideID ?? Guid.NewGuid().ToString();
            }); 

            // The visitors sit in the same slots as the precondition checks, so the first slot
            // gets the clip and tag ids and the second the slide id.
            Clips = new ClipsPreCommandsDecorator(Clips, playlistIdGenerator, libraryClipIdGenerator);

            var playlistIdAndDateGenerator = new ArgumentVisitor<CustomerEditState>((edit) =>
            {
                edit.Data.Id = edit.Data.Id ?? idFactory.CreateId();
                edit.Data.Updated = DateTime.UtcNow;
            });
            var playlistCreatedAndCreatorGenerator = new ArgumentVisitor<CustomerEditState>((edit) =>
            {
                // Might be set from reading actions etc. and therefore should not be overwritten. 
                edit.Data.Created = edit.Data.Created == default(DateTime) ? DateTime.UtcNow : edit.Data.Created;
                // Creator is always replaced with the current user, even when the edit already
                // names someone else.
                edit.Data.Creator = new LanvaLix.BasicMonikerRef() { Id = userContext.Current.UserId, Name = userContext.Current.FullName };
            });
            // The creator filler comes first and the id and date filler second, matching the order
            // of the first two edit visitors in the precondition layer.
            Edits = new EditsPreCommandsDecorator(Edits, playlistCreatedAndCreatorGenerator, playlistIdAndDateGenerator);

            var overlayIdGenerator = new ArgumentVisitor<TextOverlayState>((textOverlay) =>
            {
                textOverlay.Data.Id = textOverlay.Data.Id ?? idFactory.CreateId();
                // The same keep-unless-default rule applies to Created, while Updated always takes
                // the current UTC time.
                textOverlay.Data.Created = textOverlay.Data.Created == default(DateTime) ? DateTime.UtcNow : textOverlay.Data.Created;
                textOverlay.Data.Updated = DateTime.UtcNow;
            });
            var imageIdGenerator = new ArgumentVisitor<ImageOverlayEntity>((imageOverlay) =>
            {
                // Image overlay ids, like slide ids, come from a GUID instead of the id factory.
                imageOverlay.OverlayId = imageOverlay.OverlayId ?? Guid.NewGuid().ToString();
            });
            TextOverlays = new TextOverlaysPreCommandsDecorator(TextOverlays, overlayIdGenerator, imageIdGenerator);

            var eventTagOperationIdAndDateGenerator = new ArgumentVisitor<EventTagOperation>((tagOp) =>
            {
                foreach (var tag in tagOp.Tags)
                {
                    tag.Id = tag.Id ?? idFactory.CreateId();
                    tag.Updated = DateTime.UtcNow;
                    // Each tag passing through is also marked active and stamped with the current
                    // time, overwriting earlier values.
                    tag.Active = true;
                }
            });
            var templateOperationIdAndDateGenerator = new ArgumentVisitor<TaggingTemplate>((template) =>
            {
                template.Id = template.Id ?? idFactory.CreateId();
                template.Updated = DateTime.UtcNow;
            });
            EventTags = new EventTagsPreCommandsDecorator(EventTags, eventTagOperationIdAndDateGenerator, templateOperationIdAndDateGenerator);

            var localCaptureEventIdGenerator = new ArgumentVisitor<LanvaLix.Editor.LocalCaptureEvent>((localCaptureEvent) =>
            {
                // The ??= form behaves like the ?? assignments above: only a null id is replaced.
                localCaptureEvent.Id ??= idFactory.CreateId();
            });
            LocalCaptureEvents = new LocalCaptureEventsPreCommandsDecorator(LocalCaptureEvents, localCaptureEventIdGenerator);

            var assetIdGenerator = new ArgumentVisitor<LanvaLix.Assets.Asset>((asset) =>
            {
                asset.Id = asset.Id ?? idFactory.CreateId();
                asset.Updated = DateTime.UtcNow;
            });
            Assets = new AssetsPreCommandsDecorator(Assets, assetIdGenerator);

            var editorFolderIdAndDateGenerator = new ArgumentVisitor<EditorFolderState>((editorFolder) =>
            {
                editorFolder.Data.Id = editorFolder.Data.Id ?? idFactory.CreateId();
                editorFolder.Data.Created = editorFolder.Data.Created == default(DateTime) ? DateTime.UtcNow : editorFolder.Data.Created;
                editorFolder.Data.Updated = DateTime.UtcNow;
            });
            EditorFolders = new EditorFoldersPreCommandsDecorator(EditorFolders, editorFolderIdAndDateGenerator);

            var chatMessageIdAndDateGenerator = new ArgumentVisitor<ChatMessage>((chatMessage) =>
            {
                chatMessage.Id ??= idFactory.CreateId();
                chatMessage.Created = chatMessage.Created == default(DateTime) ? DateTime.UtcNow : chatMessage.Created;
                // Owner is always set from the current user, whatever value the message already
                // had.
                chatMessage.Owner = userContext.Current.ToRefModel().ToOwnerRef();
            });
            ChatMessages = new ChatMessagesPreCommandsDecorator(ChatMessages, chatMessageIdAndDateGenerator);

            var genericItemOwnerGenerator = new ArgumentVisitor<GenericItem>((genericItem) =>
            {
                genericItem.Id ??= idFactory.CreateId();
                // Generic items get an id when it is null and always get the current user as
                // owner; no precondition layer checks them.
                genericItem.Owner = userContext.Current.ToRefModel().ToOwnerRef();
            });
            GenericItems = new GenericItemsPreCommandsDecorator(GenericItems, genericItemOwnerGenerator);

            // The chain continues on whatever this returns, so an override should return this
            // instance for the final decoration to reach it.
            return DecorateWithDataPreparatorsInternal(userContext, idFactory);
        }

        /// <summary>
        /// Empty hook for derived types; it runs after all default preparators have been installed.
        /// </summary>
        protected virtual DataAggregator DecorateWithDataPreparatorsInternal(
            IUserContext userContext,
            IdFactory idFactory
        )
        {
            return this;
        }

        /// <summary>
        /// States pushed in from outside are recorded with the versioner before subscribers see them.
        /// </summary>
        private static IObserver<T> CreateObserverWithVersioning<T>(IObserver<T> changes, IModelStateVersioner modelStateVersioner) where T : IModelState
        {
            // Only OnNext passes through the versioner; errors and completion go straight to the
            // wrapped observer.
            return System.Reactive.Observer.Create<T>(state =>
            {
                modelStateVersioner.UpdateVersion(state);
                changes.OnNext(state);
            }, changes.OnError, changes.OnCompleted);
        }

        /// <summary>
        /// Each Rx subject is created once here and shared between the public observable and the
        /// visitor that feeds it, so every state passing through a decorated command is pushed to
        /// subscribers.
        /// </summary>
        private DataAggregator DecorateWithChangeSubscriptions(IModelStateVersioner modelStateVersioner)
        {
            var clipChanges = new Subject<CustomerClipState>();
            ClipChanges = clipChanges;
            // Outside code pushing through this observer reaches ClipChanges but not ClipWrites,
            // and each pushed state is recorded with the versioner first.
            ClipChangesObserver = CreateObserverWithVersioning(clipChanges, modelStateVersioner);

            var clipArrangementChanges = new Subject<CustomerClipOperation>();
            ClipArrangementChanges = clipArrangementChanges;
            // Unlike the state observer, arrangement operations pushed from outside go straight to
            // the subject without versioning.
            ClipArrangementChangesObserver = clipArrangementChanges;

            var clipWrites = new Subject<CustomerClipState>();
            ClipWrites = clipWrites;

            var clipArrangementWrites = new Subject<CustomerClipOperation>();
            ClipArrangementWrites = clipArrangementWrites;

            Clips = new ClipsCommandsDecorator(Clips,
                new ArgumentVisitor<CustomerClipState>((clip) =>
                {
                    // two subjects are involved because clipChanges is used from components which need a "Changed(state)" for deleted and not deleted objects.
                    // For IDataCommands of course only the writes are integral.
                    clipChanges.OnNext(clip);
                    // ClipWrites is fed only by the command decorator, so it carries only what
                    // passed through the commands, never states pushed from outside.
                    clipWrites.OnNext(clip);
                }),
                new ArgumentVisitor<CustomerClipOperation>((operation) =>
                {
                    // two subjects are involved because clipChanged is used from components which need a "Changed(state)" for deleted and not deleted objects.
                    // For IDataCommands of course only the writes are integral.
                    clipArrangementChanges.OnNext(operation);
                    clipArrangementWrites.OnNext(operation);
                })
            );

            var editChanges = new Subject<CustomerEditState>();
            EditChanges = editChanges;
            EditChangesObserver = CreateObserverWithVersioning(editChanges, modelStateVersioner);

            var editWrites = new Subject<CustomerEditState>();
            EditWrites = editWrites;

            var editArrangementChanges = new Subject<CustomerEditOperation>();
            EditArrangementChanges = editArrangementChanges;
            EditArrangementChangesObserver = editArrangementChanges;
            Edits = new EditsCommandsDecorator(Edits,
                new ArgumentVisitor<CustomerEditState>((edit) =>
                {
                    // two subjects are involved because these subjects are used from components which need a "Changed(state)" for deleted and not deleted objects.
                    // For IDataCommands of course only the writes are integral.
                    editChanges.OnNext(edit);
                    editWrites.OnNext(edit);
                }),
                new ArgumentVisitor<CustomerEditOperation>(editArrangementChanges.OnNext)
           );

            var textOverlayChanges = new Subject<TextOverlayState>();
            TextOverlaysChanges = textOverlayChanges;
            // Text overlays, tags, templates, practice sessions, watched clips and folders each
            // get a subject fed only by their command decorator, with no outside observer.
            TextOverlays = new TextOverlaysCommandsDecorator(TextOverlays, new ArgumentVisitor<TextOverlayState>(textOverlayChanges.OnNext));

            var eventTagChanges = new Subject<EventTagOperation>();
            EventTagsChanges = eventTagChanges;
            var templateChanges = new Subject<TemplateOperation>();
            TemplateChanges = templateChanges;
            EventTags = new EventTagsCommandsDecorator(EventTags,
                new ArgumentVisitor<EventTagOperation>(eventTagChanges.OnNext),
                new ArgumentVisitor<TemplateOperation>(templateChanges.OnNext)
            );

            var practiceSessionChanges = new Subject<PracticeSessionChangeRef>();
            PracticeSessionChanges = practiceSessionChanges;
            PracticeSessions = new PracticeSessionsCommandsDecorator(PracticeSessions, new ArgumentVisitor<PracticeSessionChangeRef>(practiceSessionChanges.OnNext));

            var clipWatchedChanges = new Subject<ClipWatchedEntity[]>();
            ClipWatchedChanges = clipWatchedChanges;
            Common = new CommonCommandsDecorator(Common, new ArgumentVisitor<ClipWatchedEntity[]>(clipWatchedChanges.OnNext));

            var editorFolderChanges = new Subject<EditorFolderState>();
            EditorFolderChanges = editorFolderChanges;
            EditorFolders = new EditorFoldersCommandsDecorator(EditorFolders, new ArgumentVisitor<EditorFolderState>(editorFolderChanges.OnNext));

            var chatMessageChanges = new Subject<ChatMessage>();
            ChatMessageChanges = chatMessageChanges;
            // The chat observer is the raw subject, so messages pushed from outside reach
            // subscribers without passing through the versioner.
            ChatMessageChangesObserver = chatMessageChanges;
            ChatMessages = new ChatMessagesCommandsDecorator(ChatMessages, new ArgumentVisitor<ChatMessage>(chatMessageChanges.OnNext));
            return this;
        }

        /// <summary>
        /// Applied last in both factory methods, so this decorator wraps every other Clips layer;
        /// the other command properties are left unchanged.
        /// </summary>
        private DataAggregator DecorateWithUpdateAfterDeletePrevention()
        {
            Clips = new DeletedClipsCommandsDecorator(Clips);
            return this;
        }
    }
}
