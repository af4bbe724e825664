/*
 * Fixed context strings for sync, practice and video actions, held as const string fields in three
 * classes nested in the partial Keys class. Several values repeat across classes under different
 * field names, such as "full" for both SyncActionContext.FullClip and
 * VideoActionContext.Fullscreen, so the string alone does not say which set it came from.
 */
namespace Pelberia.Infrastructure.Telemetry
{
    public static partial class Keys
    {
        public static class SyncActionContext
        {
            public const string Left = "left";
            public const string Right = "right";
            public const string All = "all";
            public const string Video = "video";
            public const string Events = "events";
            public const string ZoomIn = "zoomIn";
            public const string ZoomOut = "zoomOut";
            public const string MouseZoomIn = "mouseZoomIn";
            public const string MouseZoomOut = "mouseZoomOut";
            public const string Main = "main";
            public const string List = "list";
            public const string Details = "details";
            public const string Expand = "expand";
            public const string Collapse = "collapse";
            public const string Edit = "edit";
            public const string In = "in";
            public const string Out = "out";
            /// <summary>
            /// Here field name and value differ: EventClip is "event" and FullClip is "full".
            /// </summary>
            public const string EventClip = "event";
            public const string FullClip = "full";
        }

        public static class PracticeActionContext
        {
            public const string Group = "group";
            public const string Ungrouped = "ungrouped";
            public const string NewGroup = "newGroup";
            /// <summary>
            /// "start" and "pause" are the same strings as VideoActionContext.Start and
            /// VideoActionContext.Pause.
            /// </summary>
            public const string Start = "start";
            public const string Pause = "pause";
            public const string Cancel = "cancel";
        }

        public static class VideoActionContext
        {
            public const string Play = "play";
            public const string Pause = "pause";
            public const string Prev = "prev";
            public const string Next = "next";
            public const string Start = "start";
            public const string End = "end";
            /// <summary>
            /// The frame-step values are the strings "-1" and "+1"; parsed as integers they give -1
            /// and 1 and the plus sign is lost, so compare them as strings.
            /// </summary>
            public const string FrameBack = "-1";
            public const string FrameForward = "+1";
            /// <summary>
            /// Stopwatch values join marker and state in one word, in or out followed by On or Off,
            /// e.g. StopwatchOutOff is "outOff", while StopwatchReset stays "reset".
            /// </summary>
            public const string StopwatchInOn = "inOn";
            public const string StopwatchInOff = "inOff";
            public const string StopwatchOutOn = "outOn";
            public const string StopwatchOutOff = "outOff";
            public const string StopwatchReset = "reset";
            /// <summary>
            /// Fullscreen is "full" and Windowed is "window", short forms rather than the field
            /// names.
            /// </summary>
            public const string Fullscreen = "full";
            public const string Windowed = "window";
            public const string On = "on";
            public const string Off = "off";
            public const string Playlist = "playlist";
            public const string FullAtBat = "fullAtBat";
            public const string Details = "details";
            public const string TrainingWorkout = "trainingWorkout";
            public const string BallTracking = "ballTracking";
            public const string PitchView = "pitchView";
            public const string StadiumView = "stadiumView";
        }
    }
}
