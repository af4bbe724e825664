using System.Collections.Generic;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// Default shortcut table for the editor; each entry pairs an action with a primary binding and
    /// an optional secondary binding, where null means no secondary key.
    /// </summary>
    public class SynergyLayout : AppActionLayout
    {
        /// <summary>
        /// Several keys are bound more than once with different modifiers (Left, Right, I, O, G, T,
        /// Z, R, E, P), so a plain key and its modified forms must stay distinct entries; which one
        /// fires for a given key press is decided by how AppActionLayout matches modifiers.
        /// </summary>
        protected override List<AppAction> Actions { get; } = new List<AppAction>()
        {
            new AppAction(ActionKeys.TogglePlayPause, Key.Space, Key.MediaPlayPause),
            new AppAction(ActionKeys.AddBookmark, Key.B, null),
            new AppAction(ActionKeys.ZoomToFit, Key.F, null),
            new AppAction(ActionKeys.GoToPreviousClip, Key.Up, Key.MediaPreviousTrack),
            new AppAction(ActionKeys.GoToNextClip, Key.Down, Key.MediaNextTrack),
            new AppAction(ActionKeys.Rewind, Key.R, null),
            new AppAction(ActionKeys.SplitClip, Key.S, null),
            new AppAction(ActionKeys.AdvanceTimelineBackFiveSec, Key.Z, null),
            new AppAction(ActionKeys.AdvanceTimelineBackOneFrame, Key.X, null),
            new AppAction(ActionKeys.AdvanceTimelineAheadOneFrame, Key.C, null),
            new AppAction(ActionKeys.AdvanceTimelineAheadFiveSec, Key.V, null),
            new AppAction(ActionKeys.ToggleEditMode, Key.E, null),
            new AppAction(ActionKeys.GoToPreviousMarker,new HotKey(ModifierKeys.Alt,Key.Left),null),
            new AppAction(ActionKeys.GoToNextMarker,new HotKey(ModifierKeys.Alt,Key.Right),null),
            new AppAction(ActionKeys.AddMarker, Key.OemPlus, null),
            new AppAction(ActionKeys.SetInPoint, Key.I, null),
            new AppAction(ActionKeys.SetOutPoint, Key.O, null),
            new AppAction(ActionKeys.GoToInPoint,new HotKey(ModifierKeys.Shift | ModifierKeys.Meta,Key.I),new HotKey(ModifierKeys.Shift, Key.I)),
            new AppAction(ActionKeys.GoToOutPoint,new HotKey(ModifierKeys.Shift | ModifierKeys.Meta,Key.O),new HotKey(ModifierKeys.Shift, Key.O)),
            new AppAction(ActionKeys.ClearInOutPoints, Key.U, null),
            new AppAction(ActionKeys.CloseTab, new HotKey(ModifierKeys.Control, Key.W), null),
            new AppAction(ActionKeys.DeleteSelection, Key.Delete, Key.D),
            new AppAction(ActionKeys.AddTag, Key.G, null),
            new AppAction(ActionKeys.RemoveTag, new HotKey(ModifierKeys.Shift, Key.G), null),
            new AppAction(ActionKeys.ShowTags, new HotKey(ModifierKeys.Meta, Key.G), null),
            new AppAction(ActionKeys.AddTextOverlay, Key.T, null),
            new AppAction(ActionKeys.AddSlide, Key.A, Key.N),
            new AppAction(ActionKeys.ToggleControlPanel, Key.OemTilde, null),
            new AppAction(ActionKeys.GoToStart, Key.FnLeftArrow, null),
            new AppAction(ActionKeys.GoToEnd, Key.FnRightArrow, null),
            new AppAction(ActionKeys.ToggleLivePreview, new HotKey(ModifierKeys.Meta, Key.P), null),
            new AppAction(ActionKeys.ToggleTimelinePanel, Key.OemBackslash, null),
            new AppAction(ActionKeys.EditTextOverlay, new HotKey(ModifierKeys.Alt, Key.T), null),
            new AppAction(ActionKeys.ToggleFullScreen, new HotKey(ModifierKeys.Alt, Key.Enter), new HotKey(Key.F5)),
            new AppAction(ActionKeys.ToggleMute, new HotKey(ModifierKeys.Meta, Key.M), null),
            new AppAction(ActionKeys.ToggleTagging, new HotKey(ModifierKeys.Meta, Key.T), null),
            new AppAction(ActionKeys.Undo, new HotKey(ModifierKeys.Meta, Key.Z), null),
            new AppAction(ActionKeys.Redo, new HotKey(ModifierKeys.Meta, Key.Y), null),
            new AppAction(ActionKeys.PreviousTab, new HotKey(ModifierKeys.Control | ModifierKeys.Shift, Key.Tab), null),
            new AppAction(ActionKeys.NextTab, new HotKey(ModifierKeys.Control, Key.Tab), null),
            new AppAction(ActionKeys.NudgeRightLarge, new HotKey(ModifierKeys.Meta, Key.Right),null),
            new AppAction(ActionKeys.SelectRight, new HotKey(ModifierKeys.Shift, Key.Right),null),
            new AppAction(ActionKeys.SelectRightLarge, new HotKey(ModifierKeys.Shift | ModifierKeys.Meta, Key.Right),null),
            new AppAction(ActionKeys.NudgeRight, Key.Right,null),
            new AppAction(ActionKeys.NudgeLeftLarge,new HotKey(ModifierKeys.Meta,Key.Left),null),
            new AppAction(ActionKeys.SelectLeft, new HotKey(ModifierKeys.Shift, Key.Left),null),
            new AppAction(ActionKeys.SelectLeftLarge, new HotKey(ModifierKeys.Shift | ModifierKeys.Meta, Key.Left),null),
            new AppAction(ActionKeys.NudgeLeft, Key.Left,null),
            new AppAction(ActionKeys.Reload, new HotKey(ModifierKeys.Meta, Key.R),null),
            new AppAction(ActionKeys.Import, new HotKey(ModifierKeys.Meta, Key.I),null),
            new AppAction(ActionKeys.Export, new HotKey(ModifierKeys.Meta, Key.E),null),
            new AppAction(ActionKeys.ZoomToActualSize, new HotKey(ModifierKeys.Meta, Key.D1),null),
            new AppAction(ActionKeys.ResetZoom, new HotKey(ModifierKeys.Meta, Key.D0),null),
            new AppAction(ActionKeys.GoToPreviousPage, Key.PageUp,null),
            new AppAction(ActionKeys.GoToNextPage, Key.PageDown,null),
            new AppAction(ActionKeys.ScrollToPlayhead, Key.FnDownArrow,null)
        };
    }
}
