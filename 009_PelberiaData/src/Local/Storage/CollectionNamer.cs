/*
 * Maps stored types to the collection names the local database uses and guarantees that no two
 * types share a name. A namer starts from a fixed table of entities with their Change<T> and
 * AuditLog<T> collections. It then adds every name registered statically before it was built, and
 * validates. Instances can be extended with RegisterName, which removes its entry again when
 * validation fails. Lookups go through GetKey, which lets a projection type resolve to its source
 * entity's collection.
 */
using System.Collections.Concurrent;
using Pelberia.Data.Local.Projections;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Utils;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Assets;
using LanvaLix.Sport;
using Pelberia.Data.Entities;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Data.Composition.OfflineSupport;

namespace Pelberia.Data.Local.Storage;

using Asset = LanvaLix.Assets.Asset;

public class CollectionNamer : ICollectionNamer
{
    /// <summary>
    /// Per-instance table; shared names registered after this namer was built never reach it.
    /// </summary>
    private readonly Dictionary<Type, string> _collectionNames;

    public CollectionNamer()
    {
        // Most entities have a Change<T> name and an AuditLog<T> name beside their own.
        // ClipWatchedEntity has only its Change<T> entry, so asking for its plain or audit-log
        // name throws NotSupportedException in GetCollectionName.
        _collectionNames = new Dictionary<Type, string>
        {
            [typeof(TeamMembersEntity)] =       "TeamMembers",
            [typeof(Sport)] =                   "Sports",
            [typeof(League)] =                  "Leagues",
            [typeof(Team)] =                    "Teams",

            [typeof(Asset)] =                   "Assets",
            [typeof(Change<Asset>)] =           "AssetChanges",
            [typeof(AuditLog<Asset>)] =         "Asset_AuditLog",
            [typeof(LocalCaptureEvent)] =       "LocalCaptureEvents",
            [typeof(Change<LocalCaptureEvent>)] = "LocalCaptureEventChanges",
            [typeof(AuditLog<LocalCaptureEvent>)] = "LocalCaptureEvent_AuditLog",
            [typeof(CustomerEdit)] =            "CustomerEdits",
            [typeof(Change<CustomerEdit>)] =    "CustomerEditChanges",
            [typeof(AuditLog<CustomerEdit>)] =  "CustomerEdits_AuditLog",
            [typeof(EditsOrderEntity)] =          "EditsOrder",
            [typeof(Change<EditsOrderEntity>)] =    "EditsOrderChanges",
            [typeof(AuditLog<EditsOrderEntity>)] =  "EditsOrder_AuditLog",
            [typeof(EditorClipEntity)] =        "EditorClips",
            [typeof(Change<EditorClipEntity>)] = "EditorClipChanges",
            [typeof(AuditLog<EditorClipEntity>)] = "EditorClips_AuditLog",
            [typeof(SlideDataEntity)] =           "SlidesData",
            [typeof(Change<SlideDataEntity>)] =   "SlidesDataChanges",
            [typeof(AuditLog<SlideDataEntity>)] = "SlidesData_AuditLog",
            [typeof(ClipsOrderEntity)] =          "EditorClipsOrder",
            [typeof(Change<ClipsOrderEntity>)] =    "EditorClipsOrderChanges",
            [typeof(AuditLog<ClipsOrderEntity>)] =  "EditorClipsOrder_AuditLog",
            [typeof(SessionContainer)] =        "Sessions",
            [typeof(UserContainer)] =           "UserDetails",
            [typeof(ApplicationDataEntity)] =   "ApplicationData",
            [typeof(Change<ApplicationDataEntity>)] = "ApplicationDataChanges",
            [typeof(AuditLog<ApplicationDataEntity>)] = "ApplicationData_AuditLog",

            [typeof(TextOverlay)] =             "TextOverlay",
            [typeof(Change<TextOverlay>)] =     "TextOverlayChanges",
            [typeof(AuditLog<TextOverlay>)] =   "TextOverlay_AuditLog",
            [typeof(ImageOverlayEntity)] =        "ImageOverlay",
            [typeof(Change<ImageOverlayEntity>)] = "ImageOverlayChanges",
            [typeof(AuditLog<ImageOverlayEntity>)] = "ImageOverlay_AuditLog",
            
            [typeof(SeasonsEntity)] =              "SeasonsEntities",
            [typeof(TeamsEntity)] =               "TeamsEntities",
            [typeof(GamesEntity)] =               "GamesEntities",
            [typeof(Game)] =                    "Games",
            [typeof(LeaguesBySportEntity)] =     "LeaguesBySportEntities",
            [typeof(LocalStorageStatusEntity)] = "LocalStorageStatus",

            [typeof(TagHierarchy)] =            "TagHierarchies",
            [typeof(TaggingTemplate)] =         "TaggingTemplates",
            [typeof(Change<TaggingTemplate>)] = "TaggingTemplateChanges",
            [typeof(AuditLog<TaggingTemplate>)] = "TaggingTemplates_AuditLog",
            [typeof(EventTag)] =                "EventTags",
            [typeof(Change<EventTag>)] =        "EventTagChanges",
            [typeof(AuditLog<EventTag>)] =      "EventTags_AuditLog",
            [typeof(FullGameEncodingInfo)] =    "FullGameEncodingInfoEntities",

            [typeof(PracticeSession)] =         "PracticeSession",
            [typeof(Change<ClipWatchedEntity>)] = "ClipWatchedChanges",

            [typeof(GenericItem)] =                 "GenericItems",
            [typeof(Change<GenericItem>)] =         "GenericItemChanges",
            [typeof(AuditLog<GenericItem>)] =       "GenericItems_AuditLog",

            [typeof(EditorFolder)] =            "EditorFolder",
            [typeof(Change<EditorFolder>)] =    "EditorFolderChanges",
            [typeof(AuditLog<EditorFolder>)] =  "EditorFolder_AuditLog",

            [typeof(ChatMessage)] =             "ChatMessages",
            [typeof(Change<ChatMessage>)] =     "ChatMessageChanges",
            [typeof(AuditLog<ChatMessage>)] =   "ChatMessages_AuditLog",
        };
        
        // Add is used rather than the indexer, so a shared name for a type the fixed table already
        // holds makes the constructor throw ArgumentException. The lock stops a concurrent
        // RegisterSharedName from changing the dictionary during enumeration.
        lock (_sharedNames)
        {
            foreach (var shared in _sharedNames) _collectionNames.Add(shared.Key, shared.Value);
        }

        // Runs after the shared names are merged, so a shared name that repeats a fixed one, such
        // as registering another type as "Sports", fails here with InvalidOperationException.
        Validate();
    }

    /// <summary>
    /// Static and guarded by locking on itself. RegisterSharedName writes through the indexer, so a
    /// second registration for the same type replaces the first.
    /// </summary>
    private static readonly Dictionary<Type, string> _sharedNames = new();

    /// <summary>
    /// Registers a name for every namer made afterwards (parts name their own stored types this way).
    /// </summary>
    public static void RegisterSharedName(Type key, string name)
    {
        lock (_sharedNames) _sharedNames[key] = name;
    }

    public void RegisterName(Type key, string name)
    {
        // Throws this ArgumentException only when the type is already registered under the same
        // name, ignoring case. A type already registered under a different name goes on to Add,
        // which throws the dictionary's own ArgumentException for the duplicate key.
        if (_collectionNames.TryGetValue(key, out var oldName) 
         && string.Equals(oldName, name, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException($"Collection names already have type {key} registered as '{oldName}'", nameof(key));
        }    
        
        _collectionNames.Add(key, name);
        // The entry has already been added when Validate throws, so it is removed again before the
        // exception propagates.
        try
        {
            Validate();
        }
        catch
        {
            _collectionNames.Remove(key);
            throw;
        }
    }

    private void Validate()
    {
        // Checks names only, not types; a null result means no name repeats, and any other result
        // goes into the exception message.
        var duplicateCollectionName = _collectionNames.Values.FirstNonUniqueOrDefault();
        if (duplicateCollectionName != null)
        {
            throw new InvalidOperationException("Collection names should not contain duplicates: " + duplicateCollectionName);
        }
    }

    public string GetCollectionName<T>()
    {
        if (_collectionNames.TryGetValue(GetKey<T>(), out var name))
        {
            return name;
        }
        
        throw new NotSupportedException($"{typeof(T)} has no assigned collection name yet");
    }

    private static Type GetKey<T>()
    {
        // TaggingTemplateProjection has no entry of its own and reads the TaggingTemplates name.
        // Every other type is its own key, so an unregistered type ends in NotSupportedException.
        if (typeof(T) == typeof(TaggingTemplateProjection))
        {
            return typeof(TaggingTemplate);
        }
        
        return typeof(T);
    }
}
