/*
 * Scope name constants, grouped into global, branding, editor feature and playback scopes and kept
 * internal to this assembly. The C# member name and its string value can differ, as with
 * ManageSourceEdits, whose value is teamsource_write, so any search for a scope must use the
 * value.
 */
namespace Pelberia.Editor.Services.Security;

internal static class ScopeIdentifiers
{
    /// <summary>
    /// Global scopes sit outside any single feature group.
    /// </summary>
    internal static class Global
    {
        internal static readonly string CoachesStation = "coaches_station";
        internal static readonly string DisableEditor = "disable_editor";
        internal static readonly string SynergyCloud = "synergy_cloud";
        internal static readonly string FrameTrack = "frame_track";
    }

    /// <summary>
    /// Four branding variants; MaxTrial's value is the Max value with a _trial suffix.
    /// </summary>
    internal static class Branding
    {
        internal static readonly string Regular = "branding_editor";
        internal static readonly string Max = "branding_editormax";
        internal static readonly string MaxPlus = "branding_editormaxplus";
        internal static readonly string MaxTrial = "branding_editormax_trial";
    }

    /// <summary>
    /// Member names and values often diverge here, e.g. Trims is trimming_clips and
    /// SynergySourceEditTimeline is taggable_fullgame_timeline, so the value, not the name, is the
    /// identifier to match.
    /// </summary>
    internal static class Editor
    {
        internal static readonly string Tagging = "tagging";
        internal static readonly string TitleSlides = "title_slides";
        internal static readonly string GroupSlides = "group_slides";
        internal static readonly string Trims = "trimming_clips";
        internal static readonly string ImportPossessionEventIDs = "import_possessionids";
        internal static readonly string AbilityToShareEdits = "ability_to_share_edits";
        internal static readonly string ManageSourceEdits = "teamsource_write";
        internal static readonly string ReadSourceEdits = "teamsource_read";
        internal static readonly string SendToLocalMachine = "send_to_local_machine";
        internal static readonly string ExportPlaylistData = "export_playlist_data";
        internal static readonly string NbaFullGameSeemlessPlayback = "seemless_nba_fullgame";
        internal static readonly string CustomEditSequencer = "custom_edit_sequencer";
        internal static readonly string TeamSourceEditTimeline = "teamsource_edit_timeline";
        internal static readonly string SynergySourceEditTimeline = "taggable_fullgame_timeline";
        internal static readonly string Matrix = "view_matrix";
        internal static readonly string ImportVideo = "import_video";
        internal static readonly string SourceManager = "source_manager";
        internal static readonly string SingleFileExport = "single_file_export";
        internal static readonly string ColumnTextOverlay = "column_text_overlay";
        internal static readonly string TagLinking = "tag_linking";
        internal static readonly string LiveTelestration = "live_telestration";
        internal static readonly string ExpressImport = "express_import";
        internal static readonly string LocalCapture = "local_capture";
        internal static readonly string SystemTaggingTemplates = "system_tagging_templates";
        internal static readonly string VideosPanel = "videos_panel";
        internal static readonly string CameraPanel = "camera_panel";
        internal static readonly string ClipMessaging = "clip_messaging";
        internal static readonly string CustomEditTimeline = "custom_edit_timeline";
        /// <summary>
        /// Unlike the other editor scopes, which are snake_case words, these last two use a
        /// colon-separated path form and differ from each other only in their final segments.
        /// </summary>
        internal static readonly string SacsExternalRefreshTokenExists = "api:sec:security:external-refresh-tokens-existence:read";
        internal static readonly string SacsExternalRefreshTokenWrite = "api:sec:security:external-refresh-tokens:write";
    }

    /// <summary>
    /// Playback scopes covering video quality, single-clip looping and condensed playback.
    /// </summary>
    internal static class Playback
    {
        internal static readonly string HighQuality = "high_quality_video";
        internal static readonly string SingleClipLoop = "single_clip_loop";
        internal static readonly string CondensedPlayback = "condensed_playback";
    }
}
