/*
 * Groups the data providers behind one object, so callers reach storage, assets, edits, clips,
 * user, text overlays, event tags, generic items, practice sessions, folders, external assets and
 * chat messages through read-only properties.
 */
namespace Pelberia.Data.Queries;

public interface IDataProvider
{
  IDataApplicationStorageProvider ApplicationStorage { get; }
  IDataAssetsProvider Assets { get; }
  IDataEditsProvider Edits { get; }
  IDataClipsProviderEx Clips { get; }
  IDataCommonProvider Common { get; }
  IDataUserProvider User { get; }
  IDataTextOverlaysProvider TextOverlays { get; }

  IDataEventTagsProvider EventTags { get; }
  IDataGenericItemsProvider GenericItems { get; }
  IDataPracticeSessionsProvider PracticeSessions { get; }
  IDataEditorFoldersProvider EditorFolders { get; }
  IDataExternalAssetProvider ExternalAsset { get; }
  IDataChatMessagesProvider ChatMessages { get; }
}
