/*
 * Builds the local schema for newly opened databases. One call creates a collection for each
 * synced entity type and then its indexes. The other creates a change-record collection for each
 * tracked type, with an index on the changed entity's id. Every collection name comes from the
 * collection namer, so the schema targets the names that reads and writes resolve for the same
 * type. Steps are awaited one after another, and the first failure propagates and leaves the
 * remaining collections and indexes unconfigured.
 */
using System.Linq.Expressions;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Data.Entities;
using Pelberia.Data.Local.Projections;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Local;

using Asset = LanvaLix.Assets.Asset;

public class LocalDatabaseConfigurator
{
    /// <summary>
    /// The only source of collection names here; ConfigureCollection, ConfigureChangeCollection and
    /// ConfigureIndex all ask it, so an index set up for T lands on the collection created for T.
    /// </summary>
    private ICollectionNamer api;

    public LocalDatabaseConfigurator(ICollectionNamer collectionNamer)
    {
        this.api = collectionNamer;
    }

    /// <summary>
    /// All collections are ensured before any index in this method, so every ConfigureIndex below
    /// refers to a collection already set up above.
    /// </summary>
    public async Task ConfigureDataSynced(IDatabaseProxy db)
    {
        // Configure collections
        await ConfigureCollection<CustomerEdit>(db);
        await ConfigureCollection<EditsOrderEntity>(db);
        await ConfigureCollection<EditorClipEntity>(db);
        await ConfigureCollection<SlideDataEntity>(db);
        await ConfigureCollection<ClipsOrderEntity>(db);
        await ConfigureCollection<SessionContainer>(db);
        await ConfigureCollection<UserContainer>(db);
        await ConfigureCollection<TextOverlay>(db);
        await ConfigureCollection<TagHierarchy>(db);
        await ConfigureCollection<ImageOverlayEntity>(db);
        await ConfigureCollection<ApplicationDataEntity>(db);
        await ConfigureCollection<FullGameEncodingInfo>(db);
        
        // Fully qualified because Sport is also a namespace segment under LanvaLix.
        await ConfigureCollection<LanvaLix.Sport.Sport>(db);
        await ConfigureCollection<League>(db);
        await ConfigureCollection<Team>(db);
        await ConfigureCollection<TeamMembersEntity>(db);
        
        // Asset here is the LanvaLix.Assets type, through the alias at the top of the file.
        await ConfigureCollection<Asset>(db);
        await ConfigureCollection<SeasonsEntity>(db);
        await ConfigureCollection<TeamsEntity>(db);
        await ConfigureCollection<GamesEntity>(db);
        await ConfigureCollection<LeaguesBySportEntity>(db);

        await ConfigureCollection<LocalCaptureEvent>(db);
        await ConfigureCollection<LocalStorageStatusEntity>(db);

        await ConfigureCollection<TaggingTemplate>(db);
        await ConfigureCollection<TaggingTemplateProjection>(db);
        
        await ConfigureCollection<EventTag>(db);
        await ConfigureCollection<Game>(db);
        
        await ConfigureCollection<PracticeSession>(db);
        await ConfigureCollection<GenericItem>(db);
        await ConfigureCollection<EditorFolder>(db);
        await ConfigureCollection<ChatMessage>(db);
        
        // Configure indexes
        await ConfigureIndex<CustomerEdit, EditType?>(db, edit => edit.EditType!);
        // One type can carry several single-field indexes; CustomerEdit gets one each on its edit
        // type, creation time and update time.
        await ConfigureIndex<CustomerEdit, DateTime>(db, edit => edit.Created);
        await ConfigureIndex<CustomerEdit, DateTime>(db, edit => edit.Updated);

        await ConfigureIndex<EditsOrderEntity, EditType>(db, order => order.Type);
        // Index keys may be nested member paths; this one reaches through CustomerClip and Edit to
        // the edit's id.
        await ConfigureIndex<EditorClipEntity, string>(db, c => c.CustomerClip.Edit.Id);
        await ConfigureIndex<SlideDataEntity, string>(db, slide => slide.SlideId);
        await ConfigureIndex<ClipsOrderEntity, string>(db, order => order.EditId);
        await ConfigureIndex<TextOverlay, string>(db, overlay => overlay.Clip.Id);
        await ConfigureIndex<TagHierarchy, string>(db, tagHierarchy => tagHierarchy.Id);
        await ConfigureIndex<ImageOverlayEntity, string>(db, io => io.OverlayId);
        await ConfigureIndex<ApplicationDataEntity, string>(db, a => a.Name);

        await ConfigureIndex<TeamMembersEntity, string>(db, teamMember => teamMember.TeamId);
        
        await ConfigureIndex<Asset, string>(db, asset => asset.User.Id);
        await ConfigureIndex<Asset, string>(db, asset => asset.Team.Id);
        await ConfigureIndex<Asset, string>(db, asset => asset.AssetId);
        
        await ConfigureIndex<SeasonsEntity, string>(db, season => season.LeagueId);
        await ConfigureIndex<TeamsEntity, string>(db, team => team.LeagueId);
        await ConfigureIndex<GamesEntity, string>(db, game => game.TeamId);
        await ConfigureIndex<GamesEntity, string>(db, game => game.SeasonId);
        await ConfigureIndex<LeaguesBySportEntity, string>(db, e => e.SportId);
            
        await ConfigureIndex<EventTag, string>(db, eventTag => eventTag.Event.Id);
        // EventTag is indexed twice on its event, once by the string Id and once by the uint Iid.
        await ConfigureIndex<EventTag, uint>(db, eventTag => eventTag.Event.Iid);

        await ConfigureIndex<EditorFolder, EditorFolderContentType>(db, ef => ef.ContentType);
    }
        
    /// <summary>
    /// Change collections form a separate list from the synced ones: ClipWatchedEntity gets a
    /// change collection without a synced collection here, while types such as Sport, League and
    /// Team get no change collection.
    /// </summary>
    public async Task ConfigureDataChanges(IDatabaseProxy db)
    {
        // Configure collections
        await ConfigureChangeCollection<CustomerEdit>(db);
        await ConfigureChangeCollection<EditsOrderEntity>(db);
        await ConfigureChangeCollection<EditorClipEntity>(db);
        await ConfigureChangeCollection<LocalCaptureEvent>(db);
        await ConfigureChangeCollection<SlideDataEntity>(db);
        await ConfigureChangeCollection<ClipsOrderEntity>(db);
        await ConfigureChangeCollection<TextOverlay>(db);
        await ConfigureChangeCollection<ImageOverlayEntity>(db);
        await ConfigureChangeCollection<ApplicationDataEntity>(db);
        await ConfigureChangeCollection<Asset>(db);
        await ConfigureChangeCollection<TaggingTemplate>(db);
        await ConfigureChangeCollection<EventTag>(db);
        await ConfigureChangeCollection<ClipWatchedEntity>(db);
        await ConfigureChangeCollection<GenericItem>(db);
        await ConfigureChangeCollection<EditorFolder>(db);
        await ConfigureChangeCollection<ChatMessage>(db);
    }
        
    private async Task ConfigureCollection<T>(IDatabaseProxy db)
    {
        var collectionName = this.api.GetCollectionName<T>();
        await db.EnsureCollection<T>(collectionName);
    }
        
    private async Task ConfigureChangeCollection<T>(IDatabaseProxy db)
    {
        // The name is resolved for the closed type Change<T> rather than for T, so the namer
        // decides the change collection's name separately from the synced one.
        var collectionName = this.api.GetCollectionName<Change<T>>();

        await db.EnsureCollection<Change<T>>(collectionName);
        // Each change collection is indexed on ChangedEntityId, the field that ChangesFilter
        // groups change records by.
        await ConfigureIndex<Change<T>, string>(db, c => c.ChangedEntityId);
    }
        
    private async Task ConfigureIndex<T, TKey>(IDatabaseProxy db, Expression<Func<T, TKey>> descriptor)
    {
        // Uses the same lookup as the ensure calls, so T must be the exact type the collection was
        // created for, Change<T> included.
        var collectionName = this.api.GetCollectionName<T>();
        await db.EnsureIndex(collectionName, descriptor);
    }
}
