/*
 * Gathers string keys in one place so callers share identical names. Properties holds dotted
 * attribute names, and Activities holds names grouped into nested classes by area. All are static
 * readonly fields, not const, so they cannot serve as switch case labels or attribute arguments.
 * Changing a value changes the emitted name, not just the field.
 */
namespace Pelberia.Editor.ViewModel.Telemetry;

public static class Keys
{
    /// <summary>
    /// Attribute names; the text before the first dot groups related keys, such as edit or
    /// infrastructure.
    /// </summary>
    public static class Properties
    {
        public static readonly string Description = "event.description";
        public static readonly string Feature = "event.feature";
        /// <summary>
        /// The field is called State but its value is event.status, so search by value when
        /// matching data.
        /// </summary>
        public static readonly string State = "event.status";
        public static readonly string Enabled = "event.enabled";
        
        public static readonly string Uri = "url.full";
        
        public static readonly string ItemsCount = "items.count";
        
        public static readonly string EditId = "edit.id";
        public static readonly string EditType = "edit.type";
        
        // PlaylistType
        public static readonly string EditPlaylistTypeIsReadOnly = "edit.playlist_type.is_read_only";
        /// <summary>
        /// These flags share the prefix edit.playlist_type, with one key per flag rather than a
        /// single combined value.
        /// </summary>
        public static readonly string EditPlaylistTypeIsTransient = "edit.playlist_type.is_transient";
        public static readonly string EditPlaylistTypeIsSnapshot = "edit.playlist_type.is_snapshot";
        public static readonly string EditPlaylistTypeIsComposite = "edit.playlist_type.is_composite";
        public static readonly string EditPlaylistTypeIsCreatedFromMatrix = "edit.playlist_type.is_created_from_matrix";
        
        public static readonly string EditReferenceType = "edit.reference_type";
        public static readonly string EditCacheOnly = "edit.cache_only";
        public static readonly string EditColumnHeader = "edit.column_header";
        
        // infrastructure
        
        public static readonly string DialogType = "infrastructure.dialog.type";
        /// <summary>
        /// The dialog keys share the infrastructure.dialog prefix; DialogType sits just above under
        /// the same prefix.
        /// </summary>
        public static readonly string DialogTitle = "infrastructure.dialog.title";
        public static readonly string DialogAccepted = "infrastructure.dialog.accepted";
        
        /// <summary>
        /// This key has no infrastructure prefix even though it sits in that group; its value is
        /// just panel.placement.
        /// </summary>
        public static readonly string PanelPlacement = "panel.placement";

        /// <summary>
        /// FolderId and ParentId are separate keys, so a folder and its parent can each carry an
        /// id.
        /// </summary>
        public static readonly string FolderId = "folder.id";
        public static readonly string ParentId = "parent.id";
        
        // host screen info
        public static readonly string HostScreenResolution = "host.screen.resolution";
        public static readonly string HostScreenRenderScale = "host.screen.render_scale";
    }

    /// <summary>
    /// Activity names, one nested class per area; each value starts with that area's lowercase name
    /// followed by a dot.
    /// </summary>
    public static class Activities
    {
        public static class Infrastructure
        {
            /// <summary>
            /// DialogOpen and DialogClose are distinct names; the dialog keys in Properties use the
            /// same infrastructure.dialog wording.
            /// </summary>
            public static readonly string DialogOpen = "infrastructure.dialog_open";
            public static readonly string DialogClose = "infrastructure.dialog_close";
            public static readonly string Dock = "infrastructure.dock";
            public static readonly string Undock = "infrastructure.undock";
            public static readonly string SelectView = "infrastructure.select_view";
            public static readonly string SelectTab = "infrastructure.select_tab";
        }

        public static class Options
        {
            public static readonly string ClearCacheNow = "options.clear_cache_now";
        }

        public static class Playback
        {
            /// <summary>
            /// The field says JumpToLivePreview, but the value says switch_to_live_preview; callers
            /// receive the value string.
            /// </summary>
            public static readonly string JumpToLivePreview = "playback.switch_to_live_preview";
        }
        
        /// <summary>
        /// App-wide names; ButtonClicked is generic, unlike the feature-specific names elsewhere.
        /// </summary>
        public static class App
        {
            public static readonly string Login = "app.login";
            public static readonly string Logout = "app.logout";
            public static readonly string ButtonClicked = "app.button_clicked";
        }
        
        /// <summary>
        /// The largest group. Values are edit plus a verb, like edit.create, or edit plus an object
        /// plus a verb, like edit.import.create.
        /// </summary>
        public static class Edit
        {
            public static readonly string Init = "edit.init";
            public static readonly string Close = "edit.close";
            
            public static readonly string MarkAsUnseen = "edit.mark_as_unseen";
            public static readonly string MarkAsSeen = "edit.mark_as_seen";
            
            /// <summary>
            /// CreateNew is edit.create, while the import and live capture variants put their
            /// source before create.
            /// </summary>
            public static readonly string CreateImport = "edit.import.create";
            public static readonly string CreateLiveCapture = "edit.live_capture.create";
            public static readonly string CreateNew = "edit.create";

            public static readonly string TeamSitePublish = "edit.teamsite.publish";
            public static readonly string TeamSiteUnpublish = "edit.teamsite.unpublish";

            public static readonly string ExportToFolder = "edit.folder.export";
            public static readonly string ExportToSynergyFile = "edit.synergy_file.export";
            public static readonly string ExportMatrixCsv = "edit.matrix_csv.export";

            /// <summary>
            /// The verb comes last here too: edit.clips.copy, not edit.copy_clips.
            /// </summary>
            public static readonly string CopyClips = "edit.clips.copy";

            public static readonly string AddSlides = "edit.slides.add";
            
            /// <summary>
            /// SetHotkey and RemoveHotkey break the object-then-verb pattern, using edit.set_hotkey
            /// and edit.remove_hotkey.
            /// </summary>
            public static readonly string SetHotkey = "edit.set_hotkey";
            public static readonly string RemoveHotkey = "edit.remove_hotkey";
            
            /// <summary>
            /// The field name says BulkTextOverlay, but the value is edit.text_overlay.apply, with
            /// no bulk marker.
            /// </summary>
            public static readonly string BulkTextOverlay = "edit.text_overlay.apply";
            
            public static readonly string AddSegment = "edit.segments.add";
        }
        
        public static class Clip
        {
            public static readonly string AddTags = "clip.tags.add";
        }
        
        public static class Folder
        {
            public static readonly string Create = "folder.create";
            public static readonly string Delete = "folder.delete";
            
            public static readonly string Rename = "folder.rename";
            public static readonly string SetParent = "folder.set_parent";
            
            public static readonly string SelectFolder = "folder.select_folder";
        }
        
        /// <summary>
        /// Timeline and Sequencer both have FollowPlayhead; only the prefix tells them apart.
        /// </summary>
        public static class Timeline
        {
            public static readonly string FollowPlayhead = "timeline.follow_playhead";
        }
        
        public static class Sequencer
        {
            public static readonly string FollowPlayhead = "sequencer.follow_playhead";
        }
        
        /// <summary>
        /// Camera Login differs from App Login only by prefix: camera.login versus app.login.
        /// </summary>
        public static class Camera
        {
            public static readonly string Login = "camera.login";
            public static readonly string Ingest = "camera.ingest";
        }
        
        public static class Report
        {
            public static readonly string Print = "report.print";
        }

        public static class Help
        {
            public static readonly string UrlClicked = "help.url.click";
            /// <summary>
            /// UrlClicked and InfoButtonClicked end in click, not clicked, unlike
            /// app.button_clicked.
            /// </summary>
            public static readonly string InfoButtonClicked= "help.info.click";
            
        }
    }
}
