/*
 * Assembles one data provider per data area as a stack of wrappers, where each build stage
 * replaces the public properties with objects that wrap what the previous stage left there. The
 * constructor builds web providers that share a per-call authenticated client and a linked
 * cancellation token, then wraps nine of them with an unauthorized-exception decorator. The
 * offline factory then pairs each web provider with a local provider backed by shared permanent
 * and changes stores. Both factories end by adding version-stamping visitors on edits and clips
 * and tag-migration visitors on clips and event tags.
 */
using System;
using System.Threading;
using Pelberia.Client.Data.Composition;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Data.Composition.QueriesDecoratos;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Queries;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Client;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using Pelberia.Data.Web.Queries;
using LanvaLix.Config;
using LanvaLix.Tagging;
using Pelberia.Security;

namespace Pelberia.Data.Composition;

using ApplicationId = LanvaLix.Config.ApplicationId;

public class DataProvider : IDataProvider
{
    /// <summary>
    /// Kept for the offline stage, which passes these to the combined providers; the constructor
    /// rejects null for all four before any provider is built.
    /// </summary>
    private readonly IOnline _online;
    private readonly IOffline _offline;
    private readonly IDataAggregator _dataAggregator;
    private readonly IFlow _flow;

    /// <summary>
    /// Private setters mean only the setup and decoration methods here replace these; after
    /// construction each property holds the outermost wrapper of its stack.
    /// </summary>
    public IDataApplicationStorageProvider ApplicationStorage { get; private set; }
    public IDataAssetsProvider Assets { get; private set; }
    public IDataEditsProvider Edits { get; private set; }
    public IDataClipsProviderEx Clips { get; private set; }
    public IDataCommonProvider Common { get; private set; }
    public IDataUserProvider User { get; private set; }
    public IDataTextOverlaysProvider TextOverlays { get; private set; }
    public IDataEventTagsProvider EventTags { get; private set; }
    public IDataPracticeSessionsProvider PracticeSessions { get; private set; }
    public IDataGenericItemsProvider GenericItems { get; private set; }
    public IDataEditorFoldersProvider EditorFolders { get; private set; }
    public IDataExternalAssetProvider ExternalAsset { get; private set; }
    public IDataChatMessagesProvider ChatMessages { get; private set; }

    /// <summary>
    /// Protected so instances come from the static factories or subclasses; userContext and the
    /// client factories are not null-checked. The constructor calls the virtual SetupWebProviders,
    /// so a subclass override runs before the subclass constructor body has run.
    /// </summary>
    protected DataProvider(
        IUserContext userContext,
        IClientFactory clientFactory,
        IEditorExternalAssetClientFactory externalAssetClientFactory,
        IOnline online,
        IOffline offline,
        IDataAggregator dataAggregator,
        IFlow flow)
    {
        _online = online ?? throw new ArgumentNullException(nameof(online));
        _offline = offline ?? throw new ArgumentNullException(nameof(offline));
        _dataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));
        _flow = flow ?? throw new ArgumentNullException(nameof(flow));

        // One decorator instance is shared by every provider wrapped on the next line.
        UnauthorizedExceptionDecorator unauthorizedExceptionDecorator = new(userContext);

        // Only nine providers get this decorator; PracticeSessions, GenericItems, EditorFolders
        // and ExternalAsset keep their bare web providers.
        SetupWebProviders(userContext, clientFactory, externalAssetClientFactory, _online).DecorateProvidersWith(unauthorizedExceptionDecorator);
    }

    /// <summary>
    /// The final stage depends strongly on decorators applied in the previous stage.
    /// </summary>
    public static DataProvider CreateOnline(IUserContext userContext,
        IClientFactory clientFactory,
        IEditorExternalAssetClientFactory externalAssetClientFactory,
        IModelStateVersioner modelStateVersioner,
        IOnline online,
        IOffline offline,
        IDataAggregator dataAggregator,
        IFlow flow)
    {
        // No offline stage here, so the visitors wrap the decorated web providers directly.
        return new DataProvider(userContext, clientFactory, externalAssetClientFactory, online, offline, dataAggregator, flow)
            .DecorateProvidersWithVersioning(modelStateVersioner)
            .DecorateProvidersWithTagsMigration();
    }

    /// <summary>
    /// The final stage depends strongly on decorators applied in the previous stage.
    /// </summary>
    public static DataProvider CreateWithOfflineSupport(IUserContext userContext,
        IClientFactory webClientFactory,
        IEditorExternalAssetClientFactory externalAssetClientFactory,
        ILocalDatabaseFactory localDatabaseFactory,
        IdFactory idFactory,
        IdSelector idSelector,
        IModelStateVersioner modelStateVersioner,
        IOnline online,
        IOffline offline,
        IDataAggregator dataAggregator,
        IFlow flow)
    {
        // Offline setup runs after the constructor's unauthorized decorator, so each combined
        // provider receives the decorated web provider as its remote part, and the visitors then
        // wrap the combined providers.
        return new DataProvider(userContext, webClientFactory, externalAssetClientFactory, online, offline, dataAggregator, flow)
            .SetupOfflineSupport(userContext, localDatabaseFactory, idFactory, idSelector)
            .DecorateProvidersWithVersioning(modelStateVersioner)
            .DecorateProvidersWithTagsMigration();
    }

    protected virtual DataProvider SetupWebProviders(IUserContext userContext, IClientFactory webClientFactory, IEditorExternalAssetClientFactory editorExternalAssetClientFactory, IOnline online)
    {
        // Each call builds a new linked source from the caller's token and a token produced by the
        // online factory at that moment, so the returned token is cancelled when either side
        // cancels.
        Func<CancellationToken, CancellationToken> cancellationTokenSource = (manualCancellation) => CancellationTokenSource
            .CreateLinkedTokenSource(manualCancellation, online.CancellationTokenSourceFactory()).Token;

        // A new authenticated client is fetched on every call; checking the token before and after
        // the fetch makes a cancel during the fetch throw OperationCanceledException instead of
        // returning a client.
        Func<CancellationToken, ISynergyClient> client = (manualCancellation) =>
        {
            manualCancellation.ThrowIfCancellationRequested();
            var createdClient = webClientFactory.GetAuthenticatedClient(userContext);
            manualCancellation.ThrowIfCancellationRequested();
            return createdClient;
        };

        // The token is ignored and the same factory instance is returned on every call.
        Func<CancellationToken, IEditorExternalAssetClientFactory> externalAssetClient = (manualCancellation) =>
        {
            return editorExternalAssetClientFactory;
        };

        // The application id is fixed to the editor value for every storage call.
        ApplicationStorage = new WebApplicationStorageProvider(client, userContext, LanvaLix.Config.ApplicationId.PelberiaEditor, cancellationTokenSource);
        Assets = new WebAssetsProvider(client, cancellationTokenSource);
        Edits = new WebEditsProvider(client, userContext, cancellationTokenSource);
        Clips = new WebClipsProvider(client, cancellationTokenSource);
        Common = new WebCommonProvider(client, cancellationTokenSource);
        User = new WebUserProvider(client, userContext, cancellationTokenSource);
        // These three providers receive no token factory, so their calls are not linked to the
        // online token.
        TextOverlays = new WebTextOverlaysProvider(client);
        EventTags = new WebEventTagsProvider(client);
        PracticeSessions = new WebPracticeSessionsProvider(client);
        GenericItems = new WebGenericItemsProvider(client, cancellationTokenSource);
        EditorFolders = new WebEditorFoldersProvider(client, cancellationTokenSource);
        ExternalAsset = new WebExternalAssetProvider(externalAssetClient);
        ChatMessages = new WebChatMessagesProvider(client, cancellationTokenSource);

        return this;
    }

    /// <summary>
    /// Both store factories are created once here and shared by all the combined providers below.
    /// </summary>
    protected DataProvider SetupOfflineSupport(IUserContext userContext, ILocalDatabaseFactory localDatabaseFactory, IdFactory idFactory, IdSelector idSelector)
    {
        var permanentStoreFactory = GetPermanentStoreFactory(localDatabaseFactory);
        var changesStoreFactory = GetChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);

        IDataApplicationStorageProvider localApplicationStorage = new LocalApplicationStorageProvider(permanentStoreFactory);

        // The right-hand side reads the property before it is reassigned, which is how the web
        // provider (already decorated) becomes the remote layer of the combined provider; the same
        // pattern holds for each area below.
        ApplicationStorage = new ApplicationStorageProvider(localApplicationStorage, ApplicationStorage, permanentStoreFactory, changesStoreFactory, _flow, _offline);

        IDataAssetsProvider localAssetsProvider = new LocalAssetsProvider(userContext, permanentStoreFactory);
        Assets = new AssetsProvider(localAssetsProvider, Assets, permanentStoreFactory, changesStoreFactory, _flow, _offline);

        IDataEditsProvider localSynchronizedEdits = new LocalEditsProvider(permanentStoreFactory);
        // Edits and clips are the only combined providers given the online state and the data
        // aggregator as well.
        Edits = new EditsProvider(localSynchronizedEdits, Edits, permanentStoreFactory, changesStoreFactory, _flow, _online, _offline, _dataAggregator);

        IDataClipsProvider localSynchronizedClips = new LocalClipsProvider(permanentStoreFactory);

        Clips = new ClipsProvider(localSynchronizedClips, Clips, permanentStoreFactory, changesStoreFactory,
            _online, _offline, _flow, _dataAggregator);

        IDataCommonProvider localSynchronizedCommon = new LocalCommonProvider(permanentStoreFactory);
        // Common, User and PracticeSessions get no changes store, only the permanent store.
        Common = new CommonProvider(localSynchronizedCommon, Common, permanentStoreFactory, _flow);

        IDataTextOverlaysProvider localDataTextOverlaysProvider = new LocalTextOverlayProvider(permanentStoreFactory);
        TextOverlays = new TextOverlaysProvider(localDataTextOverlaysProvider, TextOverlays, changesStoreFactory, _online, _offline, _flow);

        var localSynchronizedUser = new LocalUserProvider(permanentStoreFactory);
        User = new UserProvider(localSynchronizedUser, User, permanentStoreFactory, _flow);

        IDataEventTagsProvider localSynchronizedEventTags = new LocalEventTagsProvider(permanentStoreFactory);
        EventTags = new EventTagsProvider(localSynchronizedEventTags, EventTags, permanentStoreFactory, changesStoreFactory, _flow, _offline);

        IDataPracticeSessionsProvider localSynchronizedPracticeSessions = new LocalPracticeSessionsProvider(permanentStoreFactory);
        PracticeSessions = new PracticeSessionsProvider(localSynchronizedPracticeSessions, PracticeSessions, permanentStoreFactory, _flow);

        var localSynchronizedGenericItems = new LocalGenericItemsProvider(permanentStoreFactory);
        GenericItems = new GenericItemsProvider(localSynchronizedGenericItems, GenericItems, changesStoreFactory, permanentStoreFactory, _flow, _offline);

        IDataEditorFoldersProvider localSynchronizedEditorFodlers = new LocalEditorFoldersProvider(permanentStoreFactory);
        EditorFolders = new EditorFoldersProvider(localSynchronizedEditorFodlers, EditorFolders, permanentStoreFactory, changesStoreFactory, _flow, _offline);

        // External assets get no local provider or stores; only the web provider is wrapped.
        ExternalAsset = new ExternalAssetProvider(ExternalAsset);

        IDataChatMessagesProvider localSynchronizedChatMessages = new LocalChatMessagesProvider(permanentStoreFactory);
        ChatMessages = new ChatMessagesProvider(localSynchronizedChatMessages, ChatMessages, permanentStoreFactory, changesStoreFactory, _flow, _offline);

        // Runs after every property has been replaced, so an override sees the combined providers
        // and the same permanent store factory.
        SetupOfflineSupportInternal(userContext, permanentStoreFactory);

        return this;
    }

    /// <summary> Override this method if provider implementation setup requires more work. </summary>
    protected virtual void SetupOfflineSupportInternal(IUserContext userContext, IPermanentStoreFactory permanentStoreFactory)
    {
        // empty default implementation.
    }

    /// <summary>
    /// Virtual so a subclass can supply its own store; called once per offline setup.
    /// </summary>
    protected virtual IPermanentStoreFactory GetPermanentStoreFactory(ILocalDatabaseFactory localDatabaseFactory)
    {
        return new PermanentStoreFactory(localDatabaseFactory);
    }

    /// <summary>
    /// Virtual for the same reason; the id factory and selector are passed through unchanged.
    /// </summary>
    protected virtual IChangesStoreFactory GetChangesStoreFactory(ILocalDatabaseFactory localDatabaseFactory, IdFactory idFactory, IdSelector idSelector)
    {
        return new ChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);
    }

    /// <summary>
    /// Each wrapper takes the current property value as its inner provider; returning this lets the
    /// constructor chain the call.
    /// </summary>
    private DataProvider DecorateProvidersWith(IDecorator decorator)
    {
        ApplicationStorage = new ApplicationStorageProviderDecorator(ApplicationStorage, decorator);
        Assets = new AssetsProviderDecorator(Assets, decorator);
        Edits = new EditsProviderDecorator(Edits, decorator);
        Clips = new ClipsProviderDecorator(Clips, decorator);
        Common = new CommonProviderDecorator(Common, decorator);
        User = new UserProviderDecorator(User, decorator);
        TextOverlays = new TextOverlaysProviderDecorator(TextOverlays, decorator);
        EventTags = new EventTagsProviderDecorator(EventTags, decorator);
        ChatMessages = new ChatMessagesProviderDecorator(ChatMessages, decorator);

        return this;
    }

    private DataProvider DecorateProvidersWithVersioning(IModelStateVersioner modelStateVersioner)
    {
        // The visitor overwrites the edit's version with the versioner's result, keeping the old
        // one when that is null; for example an edit at version 3 stays 3 when GetVersion returns
        // null and becomes 5 when it returns 5.
        ArgumentVisitor<CustomerEditState> editStateVisitor = new(edit => edit.Version = modelStateVersioner.GetVersion(edit) ?? edit.Version);
        Edits = new EditsProviderVisitor(Edits, editStateVisitor);

        // Same rule for clips; this wrapper sits outside any offline or web clips provider.
        ArgumentVisitor<CustomerClipState> clipStateVisitor = new(clip => clip.Version = modelStateVersioner.GetVersion(clip) ?? clip.Version);
        Clips = new ClipsProviderVisitor(Clips, clipStateVisitor);

        return this;
    }

    private DataProvider DecorateProvidersWithTagsMigration()
    {
        // A second clips visitor wraps the versioning one; a null clip or a null tag list leaves
        // the clip untouched, otherwise TryMigrate runs on each tag.
        ArgumentVisitor<CustomerClipState> clipStateVisitor = new(clip => clip?.Data.Tags?.ForEach(t => t.TryMigrate()));
        Clips = new ClipsProviderVisitor(Clips, clipStateVisitor);

        // Event tags get only the migration visitor, with no versioning layer.
        ArgumentVisitor<EventTag> eventTagVisitor = new(tag => tag.TryMigrate());
        EventTags = new EventTagsProviderVisitor(EventTags, eventTagVisitor);

        return this;
    }
}
