/*
 * Declares one keyboard layout as a fixed table of action-to-key bindings that the AppActionLayout
 * base type reads through its Actions property. Each entry names an ActionKeys value and then two
 * bindings: the first always present, the second either an alternative or null. Bindings are given
 * either as a bare Key or as a HotKey combining ModifierKeys flags with a key. The Skia services
 * import supplies Key, HotKey and ModifierKeys.
 */
using System.Collections.Generic;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// The layout adds no behaviour of its own and only supplies the bindings table. A different
    /// layout would be another AppActionLayout subclass with its own list.
    /// </summary>
    public class SynergyLayout : AppActionLayout
    {
        /// <summary>
        /// The list is built by an initializer once per instance. The four timeline-step actions
        /// use Z, X, C and V, in the same back-to-ahead order as BackForwardOperationMappings. The
        /// arrow keys form a family: the plain arrow nudges, Shift selects, Cmd makes a large
        /// nudge, Shift with Cmd makes a large selection, and Alt moves between markers. Tab
        /// switching and CloseTab use Ctrl, while most other modified shortcuts use Cmd. A second
        /// binding appears for entries such as TogglePlayPause and clip navigation (media keys),
        /// DeleteSelection (D), AddSlide (N), ToggleFullScreen (F5) and GoToInPoint or GoToOutPoint
        /// (Shift alone).
        /// </summary>
        protected override List<AppAction> Actions { get; } = new List<AppAction>()
        {
            new AppAction(ActionKeys.TogglePlayPause, Key.Space, Key.MediaPlayPause),
            new AppAction(ActionKeys.AddBookmark, Key.B, null),
            new AppAction(ActionKeys.ZoomToFit, Key.F, null),
            new AppAction(ActionKeys.GoToPreviousClip, Key.UpArrow, Key.MediaPreviousTrack),
            new AppAction(ActionKeys.GoToNextClip, Key.DownArrow, Key.MediaNextTrack),
            new AppAction(ActionKeys.Rewind, Key.R, null),
            new AppAction(ActionKeys.SplitClip, Key.S, null),
            new AppAction(ActionKeys.AdvanceTimelineBackFiveSec, Key.Z, null),
            new AppAction(ActionKeys.AdvanceTimelineBackOneFrame, Key.X, null),
            new AppAction(ActionKeys.AdvanceTimelineAheadOneFrame, Key.C, null),
            new AppAction(ActionKeys.AdvanceTimelineAheadFiveSec, Key.V, null),
            new AppAction(ActionKeys.ToggleEditMode, Key.E, null),
            new AppAction(ActionKeys.GoToPreviousMarker,new HotKey(ModifierKeys.Alt,Key.LeftArrow),null),
            new AppAction(ActionKeys.GoToNextMarker,new HotKey(ModifierKeys.Alt,Key.RightArrow),null),
            new AppAction(ActionKeys.AddMarker, Key.Plus, null),
            new AppAction(ActionKeys.SetInPoint, Key.I, null),
            new AppAction(ActionKeys.SetOutPoint, Key.O, null),
            new AppAction(ActionKeys.GoToInPoint,new HotKey(ModifierKeys.Shift | ModifierKeys.Cmd,Key.I),new HotKey(ModifierKeys.Shift, Key.I)),
            new AppAction(ActionKeys.GoToOutPoint,new HotKey(ModifierKeys.Shift | ModifierKeys.Cmd,Key.O),new HotKey(ModifierKeys.Shift, Key.O)),
            new AppAction(ActionKeys.ClearInOutPoints, Key.U, null),
            new AppAction(ActionKeys.CloseTab, new HotKey(ModifierKeys.Ctrl, Key.W), null),
            new AppAction(ActionKeys.DeleteSelection, Key.Delete, Key.D),
            new AppAction(ActionKeys.AddTag, Key.G, null),
            new AppAction(ActionKeys.RemoveTag, new HotKey(ModifierKeys.Shift, Key.G), null),
            new AppAction(ActionKeys.ShowTags, new HotKey(ModifierKeys.Cmd, Key.G), null),
            new AppAction(ActionKeys.AddTextOverlay, Key.T, null),
            new AppAction(ActionKeys.AddSlide, Key.A, Key.N),
            new AppAction(ActionKeys.ToggleControlPanel, Key.Grave, null),
            new AppAction(ActionKeys.GoToStart, Key.Home, null),
            new AppAction(ActionKeys.GoToEnd, Key.End, null),
            new AppAction(ActionKeys.ToggleLivePreview, new HotKey(ModifierKeys.Cmd, Key.P), null),
            new AppAction(ActionKeys.ToggleTimelinePanel, Key.Backslash, null),
            new AppAction(ActionKeys.EditTextOverlay, new HotKey(ModifierKeys.Alt, Key.T), null),
            new AppAction(ActionKeys.ToggleFullScreen, new HotKey(ModifierKeys.Alt, Key.Enter), new HotKey(Key.F5)),
            new AppAction(ActionKeys.ToggleMute, new HotKey(ModifierKeys.Cmd, Key.M), null),
            new AppAction(ActionKeys.ToggleTagging, new HotKey(ModifierKeys.Cmd, Key.T), null),
            new AppAction(ActionKeys.Undo, new HotKey(ModifierKeys.Cmd, Key.Z), null),
            new AppAction(ActionKeys.Redo, new HotKey(ModifierKeys.Cmd, Key.Y), null),
            new AppAction(ActionKeys.PreviousTab, new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.Tab), null),
            new AppAction(ActionKeys.NextTab, new HotKey(ModifierKeys.Ctrl, Key.Tab), null),
            new AppAction(ActionKeys.NudgeRightLarge, new HotKey(ModifierKeys.Cmd, Key.RightArrow),null),
            new AppAction(ActionKeys.SelectRight, new HotKey(ModifierKeys.Shift, Key.RightArrow),null),
            new AppAction(ActionKeys.SelectRightLarge, new HotKey(ModifierKeys.Shift | ModifierKeys.Cmd, Key.RightArrow),null),
            new AppAction(ActionKeys.NudgeRight, Key.RightArrow,null),
            new AppAction(ActionKeys.NudgeLeftLarge,new HotKey(ModifierKeys.Cmd,Key.LeftArrow),null),
            new AppAction(ActionKeys.SelectLeft, new HotKey(ModifierKeys.Shift, Key.LeftArrow),null),
            new AppAction(ActionKeys.SelectLeftLarge, new HotKey(ModifierKeys.Shift | ModifierKeys.Cmd, Key.LeftArrow),null),
            new AppAction(ActionKeys.NudgeLeft, Key.LeftArrow,null),
            new AppAction(ActionKeys.Reload, new HotKey(ModifierKeys.Cmd, Key.R),null),
            new AppAction(ActionKeys.Import, new HotKey(ModifierKeys.Cmd, Key.I),null),
            new AppAction(ActionKeys.Export, new HotKey(ModifierKeys.Cmd, Key.E),null),
            new AppAction(ActionKeys.ZoomToActualSize, new HotKey(ModifierKeys.Cmd, Key.D1),null),
            new AppAction(ActionKeys.ResetZoom, new HotKey(ModifierKeys.Cmd, Key.D0),null),
            new AppAction(ActionKeys.GoToPreviousPage, Key.PageUp,null),
            new AppAction(ActionKeys.GoToNextPage, Key.PageDown,null),
            new AppAction(ActionKeys.ScrollToPlayhead, Key.PageDown,null)
        };
    }
}
