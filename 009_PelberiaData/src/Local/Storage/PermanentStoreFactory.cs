/*
 * Builds permanent stores for the application's entity types, mostly as plain PermanentStore
 * instances over the synced database factory. Subclasses can register their own store factories,
 * and search store factories, per entity type through protected methods. The public generic Create
 * picks an explicit database first, then a registered custom store, then the plain synced store.
 * The named Create methods and the protected Create<T>() skip the custom registrations and build a
 * plain synced store. Every call makes a new store.
 */
using Pelberia.Data.Local.Projections;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Sport;
using Pelberia.Data.Entities;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Data.Composition.OfflineSupport;
using TaggingTemplate = LanvaLix.Config.TaggingTemplate;

namespace Pelberia.Data.Local.Storage;

using Asset = LanvaLix.Assets.Asset;

public class PermanentStoreFactory : IPermanentStoreFactory
{
    /// <summary>
    /// Exposed to subclasses; _dbFactory below returns this same instance.
    /// </summary>
    protected ILocalDatabaseFactory LocalDatabaseFactory { get; }

    public PermanentStoreFactory(ILocalDatabaseFactory localDatabaseFactory)
    {
        LocalDatabaseFactory = localDatabaseFactory;
    }

    public IPermanentStore<CustomerEdit> CreateCustomerEditStore() => CreatePermanentStore<CustomerEdit>();
    public IPermanentStore<EditsOrderEntity> CreateEditsOrderStore() => CreatePermanentStore<EditsOrderEntity>();
    public IPermanentStore<EditorClipEntity> CreateEditorClipStore() => CreatePermanentStore<EditorClipEntity>();
    public IPermanentStore<SlideDataEntity> CreateSlideDataStore() => CreatePermanentStore<SlideDataEntity>();
    public IPermanentStore<ClipsOrderEntity> CreateClipsOrderStore() => CreatePermanentStore<ClipsOrderEntity>();
    public IPermanentStore<SessionContainer> CreateSessionStore() => CreatePermanentStore<SessionContainer>();
    public IPermanentStore<UserContainer> CreateUserStore() => CreatePermanentStore<UserContainer>();
    public IPermanentStore<TextOverlay> CreateTextOverlayStore() => CreatePermanentStore<TextOverlay>();
    public IPermanentStore<TagHierarchy> CreateTagHierarchyStore() => CreatePermanentStore<TagHierarchy>();
    public IPermanentStore<ImageOverlayEntity> CreateImageOverlayStore() => CreatePermanentStore<ImageOverlayEntity>();
    public IPermanentStore<ApplicationDataEntity> CreateApplicationDataStore() => CreatePermanentStore<ApplicationDataEntity>();
    
    public IPermanentStore<Sport> CreateSportStore() => CreatePermanentStore<Sport>();
    public IPermanentStore<League> CreateLeaguesStore() => CreatePermanentStore<League>();
    public IPermanentStore<Team> CreateTeamsOnlyStore() => CreatePermanentStore<Team>();
    public IPermanentStore<TeamMembersEntity> CreateTeamCustomersStore() => CreatePermanentStore<TeamMembersEntity>();
    public IPermanentStore<Asset> CreateAssetStore() => CreatePermanentStore<Asset>();
    public IPermanentStore<LocalCaptureEvent> CreateLocalCaptureEventStore() => CreatePermanentStore<LocalCaptureEvent>();
    public IPermanentStore<SeasonsEntity> CreateSeasonsStore() => CreatePermanentStore<SeasonsEntity>();
    public IPermanentStore<TeamsEntity> CreateTeamsStore() => CreatePermanentStore<TeamsEntity>();
    public IPermanentStore<GamesEntity> CreateGameEntityStore() => CreatePermanentStore<GamesEntity>();
    public IPermanentStore<LeaguesBySportEntity> CreateLeaguesBySportStore() => CreatePermanentStore<LeaguesBySportEntity>();
    public IPermanentStore<LocalStorageStatusEntity> CreateLocalStorageStatusStore() => CreatePermanentStore<LocalStorageStatusEntity>();
    public IPermanentStore<TaggingTemplate> CreateTaggingTemplateStore() => CreatePermanentStore<TaggingTemplate>();
    /// <summary>
    /// CollectionNamer maps this projection type to the TaggingTemplates collection name.
    /// </summary>
    public IPermanentStore<TaggingTemplateProjection> CreateTaggingTemplateSimpleStore() => CreatePermanentStore<TaggingTemplateProjection>();
    
    public IPermanentStore<EventTag> CreateEventTagStore() => CreatePermanentStore<EventTag>();
    public IPermanentStore<FullGameEncodingInfo> CreateFullGameEncodingInfosStore() => CreatePermanentStore<FullGameEncodingInfo>();
    public IPermanentStore<Game> CreateGamesStore() => CreatePermanentStore<Game>();
    public IPermanentStore<PracticeSession> CreatePracticeSessionsStore() => CreatePermanentStore<PracticeSession>();
    public IPermanentStore<GenericItem> CreateGenericItemsStore() => CreatePermanentStore<GenericItem>();
    public IPermanentStore<EditorFolder> CreateEditorFolderStore() => CreatePermanentStore<EditorFolder>();
    public IPermanentStore<EditsFolder> CreateEditsFolderStore() => CreatePermanentStore<EditsFolder>();
    public IPermanentStore<ChatMessage> CreateChatMessageStore() => CreatePermanentStore<ChatMessage>();

    /// <summary>
    /// Keyed by entity type. The values are untyped, and Create&lt;T&gt; casts them back; the cast
    /// holds because RegisterCustomStore&lt;T&gt; only stores factories that return
    /// IPermanentStore&lt;T&gt;.
    /// </summary>
    private readonly Dictionary<Type, Func<object>> _customStores = new();
    private readonly Dictionary<Type, Func<object>> _searchStores = new();

    /// <summary>
    /// The database factory, which also hands out the full-text indexes.
    /// </summary>
    protected ILocalDatabaseFactory _dbFactory => LocalDatabaseFactory;

    /// <summary>
    /// Uses the indexer, so registering the same type again replaces the earlier factory. The typed
    /// delegate converts to Func&lt;object&gt; through delegate covariance.
    /// </summary>
    protected void RegisterCustomStore<T>(Func<IPermanentStore<T>> create) => _customStores[typeof(T)] = create;

    protected void RegisterSearchStore<T>(Func<ISearchPermanentStore<T>> create) => _searchStores[typeof(T)] = create;

    /// <summary>
    /// A plain store on the synced database.
    /// </summary>
    protected IPermanentStore<T> Create<T>() => CreatePermanentStore<T>();

    /// <summary>
    /// An explicit database wins even when a custom store is registered for T, and the result is
    /// then a plain PermanentStore over that delegate.
    /// </summary>
    public IPermanentStore<T> Create<T>(Func<ILocalDatabase>? database)
    {
        if (database != null) return new PermanentStore<T>(database);
        // For example, with a custom store registered for Asset, Create<Asset>(null) returns that
        // store, while CreateAssetStore() still returns a plain synced store.
        return _customStores.TryGetValue(typeof(T), out var create) ? (IPermanentStore<T>)create() : CreatePermanentStore<T>();
    }

    /// <summary>
    /// Unlike Create, this has no fallback: a type with no registered search factory throws
    /// NotSupportedException.
    /// </summary>
    public ISearchPermanentStore<T> CreateSearch<T>()
        => _searchStores.TryGetValue(typeof(T), out var create)
            ? (ISearchPermanentStore<T>)create()
            : throw new NotSupportedException($"{typeof(T)} has no search store registered");

    private PermanentStore<T> CreatePermanentStore<T>()
    {
        // Passes CreateSynced as the store's lazy factory, so the synced database is opened by the
        // store's first operation, not here.
        return new PermanentStore<T>(LocalDatabaseFactory.CreateSynced);
    }
}
