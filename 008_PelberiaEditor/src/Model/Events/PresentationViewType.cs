/*
 * Names the kinds of view that can be presented. None is 0 and is the default, and NotKnown and
 * Unknown are separate members with different values.
 */
namespace Pelberia.Editor.Model.Events;

public enum PresentationViewType
{
    None,
    Loading,
    Playlist,
    Timeline,
    Sequencer,
    Matrix,
    Media,
    NotKnown,
    Unknown,
    Large,
    OnAirPlayBack,
    VideoAssetPanel,
    TagPerspectivesMatrix,
    MediaSources,
    Editing,
    Video,
    TaggingView,
    SummaryEditsPanel,
    StaticFramesView,
    PlaylistView,
    OverlayView,
    MediaInfoView,
    Gallery,
    Edits,
    EditTimeline,
    CustomEdits,
    ConsolidationView,
    ClipPreview,
    ChatView,
    Camera
}
