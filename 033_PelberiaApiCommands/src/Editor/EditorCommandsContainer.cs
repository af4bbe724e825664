/*
 * Gives editor clients one IEditorCommandsContainer that holds every command object they use, from
 * edits, clips and overlays to folders, playlists, live, practice sessions, reports and chat. Each
 * object is injected through the constructor and exposed by a get-only property. Nothing is
 * created, validated or linked here, so each property returns exactly what the constructor
 * received.
 */
using Pelberia.Api.Commands.Editor;

namespace Pelberia.Api.Commands.Editor
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="EditorCommandsContainer"]/*'/>
    /// </summary>
    public class EditorCommandsContainer : IEditorCommandsContainer
    {
        /// <inheritdoc/>
        public ICustomerEditsCommands CustomerEdits { get; }
        /// <inheritdoc/>
        public ICustomerClipsCommands CustomerClips { get; }
        /// <inheritdoc/>
        public ITextOverlaysCommands TextOverlays { get; }
        /// <inheritdoc/>
        public ILocalCaptureEventCommands LocalCaptureCommands { get; }
        /// <inheritdoc/>
        public ITagHierarchiesCommands TagHierarchies { get; }
        /// <inheritdoc/>
        public IUserTagsCommands UserTags { get; }
        /// <summary>
        /// EditsFolders and EditorFolders are separate command objects with separate constructor
        /// arguments, and the container does not connect them.
        /// </summary>
        public IEditsFoldersCommands EditsFolders { get; }
        public IEditorFoldersCommands EditorFolders { get; }
        public IPlaylistsCommands Playlists { get; }
        /// <inheritdoc/>
        public ILiveCommands Live { get; }

        public IPracticeSessionCommands PracticeSessions { get; }
        /// <inheritdoc/>
        public IReportsCommands ReportsCommands { get; }

        public IGenericItemCommands GenericItemCommands { get; }
        /// <inheritdoc/>
        public IChatMessageCommands ChatMessageCommands { get; }


        /// <summary>
        /// Fourteen command objects, one per property, in the same order as the assignments below;
        /// arguments are stored without checks.
        /// </summary>
        public EditorCommandsContainer(ICustomerEditsCommands customerEdits,
            ICustomerClipsCommands customerClips,
            ITextOverlaysCommands textOverlays,
            ILocalCaptureEventCommands localCaptureEventCommands,
            ITagHierarchiesCommands tagHierarchies,
            IUserTagsCommands userTags,
            IEditsFoldersCommands editsFolders,
            IEditorFoldersCommands editorFolders,
            IPlaylistsCommands playlists,
            ILiveCommands live,
            IPracticeSessionCommands practiceSession,
            IReportsCommands reportsCommands,
            IGenericItemCommands genericItemCommands,
            IChatMessageCommands chatMessageCommands)
        {
            CustomerEdits = customerEdits;
            CustomerClips = customerClips;
            TextOverlays = textOverlays;
            // The property is named LocalCaptureCommands, while its argument and type refer to
            // local capture events, so callers reach it under the property name.
            LocalCaptureCommands = localCaptureEventCommands;
            TagHierarchies = tagHierarchies;
            UserTags = userTags;
            EditsFolders = editsFolders;

            EditorFolders = editorFolders;
            Playlists = playlists;
            Live = live;
            // PracticeSessions is filled from the singular practiceSession argument.
            PracticeSessions = practiceSession;
            ReportsCommands = reportsCommands;
            GenericItemCommands = genericItemCommands;
            ChatMessageCommands = chatMessageCommands;
        }
    }
}
