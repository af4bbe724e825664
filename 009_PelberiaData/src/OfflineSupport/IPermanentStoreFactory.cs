/*
 * Creates typed permanent stores, one method per stored type. They cover edits with their
 * ordering, clips, slides and clip order, sessions and users, overlays, tag hierarchies,
 * application data, game encoding info, sport reference data, assets, capture events, storage
 * status, tagging templates, event tags, practice sessions, generic items, folders and chat
 * messages. Each store has the refresh, get, query, remove and index operations of
 * IPermanentStore. The generic Create and CreateSearch serve types that have no dedicated method.
 */
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Sport;
using Pelberia.Data.Entities;
using Pelberia.Data.Composition.OfflineSupport;
using Pelberia.Data.Local.Projections;
using DataEdits = LanvaLix.Editor;
using DataSport = LanvaLix.Sport;
using DataTags = LanvaLix.Tagging;

namespace Pelberia.Data.OfflineSupport;

public interface IPermanentStoreFactory
{
	IPermanentStore<DataEdits.CustomerEdit> CreateCustomerEditStore();
	
	IPermanentStore<EditsOrderEntity> CreateEditsOrderStore();

	IPermanentStore<EditorClipEntity> CreateEditorClipStore();

	IPermanentStore<SlideDataEntity> CreateSlideDataStore();

	IPermanentStore<ClipsOrderEntity> CreateClipsOrderStore();

	IPermanentStore<SessionContainer> CreateSessionStore();

	IPermanentStore<UserContainer> CreateUserStore();

	IPermanentStore<DataEdits.TextOverlay> CreateTextOverlayStore();

	IPermanentStore<DataEdits.TagHierarchy> CreateTagHierarchyStore();

	IPermanentStore<ImageOverlayEntity> CreateImageOverlayStore();

	IPermanentStore<ApplicationDataEntity> CreateApplicationDataStore();

	IPermanentStore<FullGameEncodingInfo> CreateFullGameEncodingInfosStore();

	IPermanentStore<DataSport.Sport> CreateSportStore();

	IPermanentStore<League> CreateLeaguesStore();

	/// <summary>
	/// This stores Team, while CreateTeamsStore below stores TeamsEntity, so the two are separate
	/// collections of different types.
	/// </summary>
	IPermanentStore<Team> CreateTeamsOnlyStore();

	IPermanentStore<TeamMembersEntity> CreateTeamCustomersStore();

	IPermanentStore<LanvaLix.Assets.Asset> CreateAssetStore();

	IPermanentStore<SeasonsEntity> CreateSeasonsStore();

	IPermanentStore<TeamsEntity> CreateTeamsStore();

	IPermanentStore<GamesEntity> CreateGameEntityStore();

	IPermanentStore<LeaguesBySportEntity> CreateLeaguesBySportStore();

	IPermanentStore<DataEdits.LocalCaptureEvent> CreateLocalCaptureEventStore();

	/// <summary>
	/// ILastSyncStatusProvider reads and writes its timestamps on this same entity type,
	/// LocalStorageStatusEntity.
	/// </summary>
	IPermanentStore<LocalStorageStatusEntity> CreateLocalStorageStatusStore();

	IPermanentStore<TaggingTemplate> CreateTaggingTemplateStore();

    /// <summary>
    /// This is a second tagging-template store, holding TaggingTemplateProjection from the local
    /// projections namespace next to the full TaggingTemplate store.
    /// </summary>
    IPermanentStore<TaggingTemplateProjection> CreateTaggingTemplateSimpleStore();

	IPermanentStore<DataTags.EventTag> CreateEventTagStore();

	/// <summary>
	/// This stores Game, while CreateGameEntityStore above stores GamesEntity.
	/// </summary>
	IPermanentStore<DataSport.Game> CreateGamesStore();

	IPermanentStore<PracticeSession> CreatePracticeSessionsStore();

	IPermanentStore<GenericItem> CreateGenericItemsStore();
	IPermanentStore<EditorFolder> CreateEditorFolderStore();

	IPermanentStore<EditsFolder> CreateEditsFolderStore();

	IPermanentStore<ChatMessage> CreateChatMessageStore();

	/// <summary>
	/// The store registered for T, else a plain one on the given database (the synced one when null).
	/// </summary>
	IPermanentStore<T> Create<T>(Func<ILocalDatabase> database);

	/// <summary>
	/// The full-text search store registered for T.
	/// </summary>
	ISearchPermanentStore<T> CreateSearch<T>();
}
