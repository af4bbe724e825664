/*
 * Groups the editor command interfaces behind one object, so a caller reaches each editor area,
 * from customer edits to chat messages, through a single dependency. Each property has only a
 * getter, so callers cannot replace a command set through this interface.
 */
namespace Pelberia.Api.Commands.Editor
{
    public interface IEditorCommandsContainer
    {
        public ICustomerEditsCommands CustomerEdits { get; }
        public ICustomerClipsCommands CustomerClips { get; }
        public ITextOverlaysCommands TextOverlays { get; }
        public ILocalCaptureEventCommands LocalCaptureCommands { get; }
        public ITagHierarchiesCommands TagHierarchies { get; }
        public IUserTagsCommands UserTags { get; }
        public IEditsFoldersCommands EditsFolders { get; }
        public IEditorFoldersCommands EditorFolders { get; }
        public IPlaylistsCommands Playlists { get; }
        public ILiveCommands Live { get; }
        public IPracticeSessionCommands PracticeSessions { get; }
        public IReportsCommands ReportsCommands { get; }
        public IGenericItemCommands GenericItemCommands { get; }
        public IChatMessageCommands ChatMessageCommands { get; }
    }
}
