namespace Pelberia.Editor.Model;

/// <summary>
/// Stored as a byte; values are fixed numbers, so renumbering changes what a stored value means.
/// </summary>
public enum ScopePermissionType : byte
{
    /// <summary>
    /// tagging
    /// </summary>
    Tagging = 0,
    /// <summary>
    /// trim
    /// </summary>
    Trimming = 1,
    /// <summary>
    /// frame track
    /// </summary>
    FrameTracks = 2,
    /// <summary>
    /// play lists share (override the default share permission)
    /// </summary>
    EditsSharing = 3,
    /// <summary>
    /// manage all sources, rename, favorites etc
    /// </summary>
    ManageSourceEdits = 4,
    /// <summary>
    /// read source edits
    /// </summary>
    ReadSourceEdits = 5,
    /// <summary>
    /// export data
    /// </summary>
    ExportPlaylistData = 6,
    /// <summary>
    /// export edits of network plays
    /// </summary>
    SendToLocalMachine = 7,
    /// <summary>
    /// groups
    /// </summary>
    GroupSlides = 8,
    /// <summary>
    /// slides
    /// </summary>
    Slides = 9,
    /// <summary>
    /// net editor
    /// </summary>
    NETEditor = 10,
    /// <summary>
    /// synergy cloud
    /// </summary>
    SynergyCloud = 11,
    /// <summary>
    /// High Quality Video
    /// </summary>
    HighQualityVideo = 12,
    /// <summary>
    /// SingleClipLoop
    /// </summary>
    SingleClipLoop = 13,
    /// <summary>
    /// CustomEditSequencer
    /// </summary>
    CustomEditSequencer = 14,
    /// <summary>
    /// CustomEditTimeline
    /// </summary>
    CustomEditTimeline = 15,
    /// <summary>
    /// TeamSourceEditTimeline
    /// </summary>
    TeamSourceEditTimeline = 16,
    /// <summary>
    /// WritableSynergyTimeline
    /// </summary>
    WritableSynergyTimeline = 17,
    /// <summary>
    /// Matrix
    /// </summary>
    Matrix = 18,
    /// <summary>
    /// ImportVideo
    /// </summary>
    ImportVideo = 19,
    /// <summary>
    /// SourceManager
    /// </summary>
    SourceManager = 20,
    /// <summary>
    /// SingleFileExport
    /// </summary>
    SingleFileExport = 21,
    /// <summary>
    /// ColumnTextOverlay
    /// </summary>
    ColumnTextOverlay = 22,
    /// <summary>
    /// TagLinking
    /// </summary>
    TagLinking = 23,
    /// <summary>
    /// LiveTelestration
    /// </summary>
    LiveTelestration = 24,
    /// <summary>
    /// CondensePlayback
    /// </summary>
    CondensePlayback = 25,
    /// <summary>
    /// ExpressImport
    /// </summary>
    ExpressImport = 26,
    /// <summary>
    /// LocalCapture
    /// </summary>
    LocalCapture = 27,
    /// <summary>
    /// SystemTaggingTemplates
    /// </summary>
    SystemTaggingTemplates = 28,
    /// <summary>
    /// VideosPanel
    /// </summary>
    VideosPanel = 29,
    /// <summary>
    /// CameraPanel
    /// </summary>
    CameraPanel = 30,
    /// <summary>
    /// Send clip message/link
    /// </summary>
    ClipMessaging = 31
}
