/*
 * Binds the editor's actions to keyboard shortcuts by supplying the action list that
 * AppActionLayout reads through the Actions override. The left and right arrows share one pattern:
 * Ctrl gives the long seek, Shift the medium one, Alt the short one, and the bare arrow steps. Tab
 * follows a similar scheme: bare Tab and Shift+Tab move between clips, and Ctrl+Tab and
 * Ctrl+Shift+Tab move between tabs.
 */
using System.Collections.Generic;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// Several entries share a base key and differ only in modifiers. For example, Ctrl+M mutes while
/// Ctrl+Shift+M merges clips, and Ctrl+G opens the games panel while Shift+G requests
/// go-to-position. A new binding must therefore be checked against the full modifier set.
/// </summary>
public class TeltevelLayout : AppActionLayout
{
    /// <summary>
    /// The initializer runs for each instance, so every layout builds its own list. Entries can
    /// carry no hotkey (the two rotation requests) or several (slash and numpad slash both create
    /// manual tagging).
    /// </summary>
    protected override List<AppAction> Actions { get; } = new()
    {
        new AppAction(ActionKeys.SeekForwardLong,
            new HotKey(ModifierKeys.Ctrl, Key.RightArrow)),
        new AppAction(ActionKeys.SeekForwardMedium,
            new HotKey(ModifierKeys.Shift, Key.RightArrow)),
        new AppAction(ActionKeys.SeekForwardShort,
            new HotKey(ModifierKeys.Alt, Key.RightArrow)),
        new AppAction(ActionKeys.StepForward, Key.RightArrow),
        new AppAction(ActionKeys.SeekBackwardLong,
            new HotKey(ModifierKeys.Ctrl, Key.LeftArrow)),
        new AppAction(ActionKeys.SeekBackwardMedium,
            new HotKey(ModifierKeys.Shift, Key.LeftArrow)),
        new AppAction(ActionKeys.SeekBackwardShort,
            new HotKey(ModifierKeys.Alt, Key.LeftArrow)),
        new AppAction(ActionKeys.TogglePlayPause, Key.Space),
        new AppAction(ActionKeys.StepBackward, Key.LeftArrow),
        new AppAction(ActionKeys.SelectPreviousClip,
            new HotKey(ModifierKeys.Shift, Key.Tab)),
        new AppAction(ActionKeys.SelectNextClip, Key.Tab),
        new AppAction(ActionKeys.SetMarkIn,
            new HotKey(ModifierKeys.Alt | ModifierKeys.Shift, Key.I)),
        new AppAction(ActionKeys.SetMarkOut,
            new HotKey(ModifierKeys.Alt | ModifierKeys.Shift, Key.O)),
        new AppAction(ActionKeys.ToggleWideView, new HotKey(Key.W)),
        new AppAction(ActionKeys.DeleteSelectedClips, Key.Delete),
        new AppAction(ActionKeys.RequestImageRotationLeft),
        new AppAction(ActionKeys.RequestImageRotationRight),
        new AppAction(ActionKeys.CreateManualNoGainTagging,
            new HotKey(Key.ForwardSlash),
            new HotKey(Key.NumPadSlash)),
        new AppAction(ActionKeys.ToggleFullScreen,
            new HotKey(ModifierKeys.Alt, Key.Enter)),
        new AppAction(ActionKeys.ToggleMute,
            new HotKey(ModifierKeys.Ctrl, Key.M)),
        new AppAction(ActionKeys.FindInTagLog,
            new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.F)),
        new AppAction(ActionKeys.MergeSelectedClips,
            new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.M)),
        new AppAction(ActionKeys.RequestVisibilityTaggingTemplatesPanel,
            new HotKey(ModifierKeys.Ctrl, Key.T)),
        new AppAction(ActionKeys.Undo,
            new HotKey(ModifierKeys.Ctrl, Key.Z)),
        new AppAction(ActionKeys.Redo,
            new HotKey(ModifierKeys.Ctrl, Key.Y)),
        new AppAction(ActionKeys.SelectPreviousTab,
            new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.Tab)),
        new AppAction(ActionKeys.SelectNextTab,
            new HotKey(ModifierKeys.Ctrl, Key.Tab)),
        new AppAction(ActionKeys.RequestGoToPosition,
            new HotKey(ModifierKeys.Shift, Key.G)),
        new AppAction(ActionKeys.RequestVisibilityManageGamesPanel,
            new HotKey(ModifierKeys.Ctrl, Key.G)),
        new AppAction(ActionKeys.RequestScreenTaggingMode, Key.Grave)
    };
}
