/*
 * Enums and two interfaces shared by the editor model. They describe content and playback kinds,
 * opening modes, insert and alignment choices, quality, and media transition and playback rate
 * behavior. IHierarchy describes a node that enumerates as IHierarchy items and grows through Add.
 */
namespace Pelberia.Editor.Model;

public enum TrimSyncOptions
{
    None,
    SyncPosToTrimIn,
    SyncPosToTrimOut
}

/// <summary>
/// Members take implicit values from 0 upward in declaration order, StaticMedia being 0, so
/// inserting a member shifts the value of every later one.
/// </summary>
public enum MediaContentType
{
    StaticMedia,
    SegmentMedia,
    StreamClip,
    TextSlide,
    FullStream,
    ImageSlide,
    AssetImage,
    AssetVideo,
    Audio,
    Clip,
    HD_VID,
    HLS,
    HLS2,
    IMG,
    Image,
    LiveCameraImage,
    LiveCameraVideo,
    Livestream,
    LocationVideo,
    Media,
    Photo,
    Pip,
    RawVideo,
    SD_VID,
    StreamMedia,
    TheaterModeStream,
    Thumbnail,
    UnplayableVideo,
    Video,
    Vod,
    VooplayCompatibleVideo,
    VooplayStream,
    Website,
    Shot,
    AssetMediaSync,
    None,
    VideoHighRes,
    VideoFilePath,
    CompositeFile,
    SingleFile,
    Stream,
    Chart,
    Resource,
    Local,
    Url,
    YouTube
}

public enum StreamPlaybackMode
{
    Clip,
    Full,
    Continuous,
    Default,
    Direct,
    DirectStream,
    ElementPlayback,
    FromStart,
    Live,
    LocalFile,
    Media,
    Merged,
    PlayAll,
    SeekDisabled,
    SelectedSegment,
    Simple,
    Single,
    SingleAsset,
    Stream,
    Synchronized,
    Video
}

/// <summary>
/// Each member is a distinct power of two, so modes combine with |: FullGame | LiveGame is 10, and
/// HasFlag(LiveGame) on that value is true. None is 0 and sets no bit.
/// </summary>
[Flags]
public enum PlaylistOpeningModes
{
    None = 0,

    UriHandler = 1,

    FullGame = 2,

    PlaylistId = 4,

    LiveGame = 8,

    Invite = 16,

    /// <summary>
    /// Message link, short code from invite service
    /// </summary>
    MessageLink = 32,

    PlayAsset = 64,

    CreateNew = 128,

    DurationalRecording = 256,

    ForceOpen = 512,

    ImmediateRecording = 1024,

    IsNewMatch = 2048,

    OpenExisting = 4096,

    OpenLiveMatchFromClientApp = 8192,

    Overwrite = 16384,

    PlayNow = 32768,

    SelectAndPlayClipById = 65536,

    Stream = 131072,

    Project = 262144,

    FocusedClip = 524288,

    Source = 1048576,

    CustomerSource = 2097152,

    GamePlan = 4194304,

    Preview = 8388608,

    Replace = 16777216
}

public enum InsertType
{
    BeforeItem,
    AfterItem,
    BeforeAll,
    AfterAll
}

public enum TextAlignment
{
    Center,
    Left,
    Right,
    Justify
}

public enum VideoPlayerMode
{
    None,
    Video,
    Slide
}

public enum SlidesPostOrder
{
    Before,
    After
}

/// <summary>
/// Numeric order follows quality, Low 0, Medium 1 and High 2, so &lt; and &gt; compare quality.
/// </summary>
public enum EditorVideoQuality
{
    Low,

    Medium,

    High
}

public interface IHierarchy : IEnumerable<IHierarchy>
{
    IHierarchy Add(IHierarchy item);
}

public interface ICollapsibleHierarchy : IHierarchy
{
    bool IsCollapsed { get; set; }
}

public enum MediaTransitionOrigin
{
    MarkerHit,

    MediaEnded,

    SeekBySeconds,
    MediaPlayer,
    WithWatchedFilter
}

public enum MediaTransitionBehaviorMode
{
    MoveByComputingRemainingSeekTime,
    CueStartOfNextClipAndPause,
    CueStartOfNextClipAndPlay
}

/// <summary>
/// Only three distinct values exist, 0, 1 and 2; every other name aliases one of them, for example
/// Default and ResetToNormal are both 1. A switch cannot list two aliases of one value as separate
/// cases, and ToString on an aliased value may print any of its names.
/// </summary>
public enum PlaybackRateBehaviorMode
{
    KeepCurrent,
    ForwardDefault,
    BackwardDefault,
    Previous = KeepCurrent,
    AdaptToNewContent = Previous,
    AlwaysPlayBackward = BackwardDefault,
    AlwaysPlayForward = ForwardDefault,
    AutoRate = Previous,
    Default = ForwardDefault,
    DoNotModify = Previous,
    EnforceReverseSelectionMatch = BackwardDefault,
    ForceRestore = Previous,
    PassThroughSelectionMatch = Previous,
    PreservePlaybackRate = Previous,
    ResetToNormal = ForwardDefault,
    RestoreLastRealtimeRate = Previous,
    Temporary = Previous
}
