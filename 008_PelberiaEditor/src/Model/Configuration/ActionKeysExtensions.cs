/*
 * Classifies editor actions by how their keys fire, holds their display descriptions and resolves
 * pressed hotkeys to actions. Three static sets decide whether an action fires on key-up, repeats
 * or is press-and-hold. A shared description table can be changed at runtime through
 * SetDescription, which affects every caller. Hotkey lookups search the user or system layout from
 * IAppActionService, retrying Ctrl as Cmd where Cmd is unavailable and falling back to a fixed
 * F1–F12 map. Hint text such as " (A/B)" is built from a layout entry's key descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration;

public static class ActionKeysExtensions
{

    /// <summary>
    /// Actions that run while the key is held. IsPressAndHold reads this set, IsRepeatable includes
    /// it, and it feeds KeyUpActions.
    /// </summary>
    private static IEnumerable<ActionKeys> PressAndHoldActions { get; } =
        [
            ActionKeys.FastForward2x, ActionKeys.FastForward3x, ActionKeys.FastForward6x,
            ActionKeys.PlaybackRewind1x, ActionKeys.PlaybackRewind2x, ActionKeys.PlaybackRewind3x, ActionKeys.PlaybackRewind6x,
            ActionKeys.SlowMo2x,
            ActionKeys.SlowRewind
        ];

    /// <summary>
    /// Actions that need both the key-down and the key-up event. IsRepeatable includes them, and
    /// they are merged into KeyUpActions.
    /// </summary>
    private static IEnumerable<ActionKeys> KeyUpAndDownActions { get; } =
        [
            ActionKeys.JogWheelBackward, ActionKeys.JogWheelForward,
            ActionKeys.JogWheelSpeedChanger,
            ActionKeys.Rewind, ActionKeys.FastForward
        ];

    /// <summary>
    /// Static initializers run in textual order, so this must stay below both source sets;
    /// otherwise Union would receive null and type initialization would fail. Union is deferred, so
    /// each Contains call enumerates both sets again.
    /// </summary>
    private static IEnumerable<ActionKeys> KeyUpActions { get; } = PressAndHoldActions.Union(KeyUpAndDownActions);

    // Single action keys are inconsistent, we only know what single action can be repeated and those are:
    private static readonly List<ActionKeys> RepeatableActions =
    [
        ActionKeys.BibTimeBufferDecrease, ActionKeys.BibTimeBufferIncrease, ActionKeys.TrimEndBack, ActionKeys.TrimEndForward, ActionKeys.SlowRewind,
        ActionKeys.StopNewClip1, ActionKeys.StopNewClip2, ActionKeys.StopNewClip3, ActionKeys.StopNewClip4,
    ];

    /// <summary>
    /// Display text per action. Entries with Environment.NewLine split press and hold behaviour
    /// onto two lines. The four trim and buffer entries call BackForwardOperationMappings when the
    /// type is initialized. All twelve multi-view entries share one string.
    /// </summary>
    private static readonly Dictionary<ActionKeys, string> Descriptions = new()
    {
        [ActionKeys.PlaybackTogglePause] = "Play/Pause",

        [ActionKeys.Rewind] = $"Press: Toggle rewind{Environment.NewLine}Hold: -2x / -3x rewind",
        [ActionKeys.PlaybackRewind1x] = "-1x rewind",
        [ActionKeys.PlaybackRewind2x] = "-2x rewind",
        [ActionKeys.PlaybackRewind3x] = "-3x rewind",
        [ActionKeys.PlaybackRewind6x] = "-6x rewind",

        [ActionKeys.FastForward] = $"Press: Toggle fast forward{Environment.NewLine}Hold: 2x / 3x fast forward",
        [ActionKeys.FastForward2x] = "2x fast forward",
        [ActionKeys.FastForward3x] = "3x fast forward",
        [ActionKeys.FastForward6x] = "6x fast forward",

        [ActionKeys.SlowMo2x] = "1/2x slow forward",
        [ActionKeys.PlayPreviousClip] = "Play previous clip",
        [ActionKeys.PlayNextClip] = "Play next clip",
        [ActionKeys.ReplayClip] = "Replay clip",
        [ActionKeys.SlowMotion] = "Slow motion",
        [ActionKeys.BibTimeBufferDecrease] = BackForwardOperationMappings.GetDefaultDescription(ActionKeys.BibTimeBufferDecrease),
        [ActionKeys.BibTimeBufferIncrease] = BackForwardOperationMappings.GetDefaultDescription(ActionKeys.BibTimeBufferIncrease),
        [ActionKeys.TrimEndBack] = BackForwardOperationMappings.GetDefaultDescription(ActionKeys.TrimEndBack),
        [ActionKeys.TrimEndForward] = BackForwardOperationMappings.GetDefaultDescription(ActionKeys.TrimEndForward),
        [ActionKeys.Cue] = "Cue start",
        [ActionKeys.CueEnd] = "Cue end",
        [ActionKeys.JumpFromEnd] = "Jump from end",
        [ActionKeys.AddClipToTarget] = "Add clip to target",
        [ActionKeys.QuickLabel] = "Flag a clip",
        [ActionKeys.SetTrimIn] = "Trim start point (IN)",
        [ActionKeys.SetTrimOut] = "Trim end point (OUT)",
        [ActionKeys.TrimStartBack] = "Extend start point",
        [ActionKeys.ExtendEndPoint] = "Extend end point",
        [ActionKeys.Library] = "Media mode",
        [ActionKeys.Statistics] = "Stopwatch",
        [ActionKeys.DeleteBib] = "Delete",
        [ActionKeys.AddSlide] = "Add title slide",
        [ActionKeys.BibNumberEntry] = "Edit clip details",
        [ActionKeys.AddOverlay] = "Add text overlay",
        [ActionKeys.StartNewClip1] = "Start new clip",
        [ActionKeys.StopNewClip] = "Stop new clip",
        [ActionKeys.StopAllNewClips] = "Stop all new clips",
        [ActionKeys.NewMessage] = "New message",
        [ActionKeys.PlaybackRate] = "Theater mode",
        [ActionKeys.MediaPlayerFullScreen] = "Full screen",
        [ActionKeys.SetSloMoInPoint] = "Set slow down speed in point",
        [ActionKeys.SetSloMoOutPoint] = "Set slow down speed out point",
        [ActionKeys.SlowRewind] = "-1/2x slow rewind",
        [ActionKeys.OpenTagLib] = "Open tagging library",
        [ActionKeys.AssessmentTemplates] = "Change template view",
        [ActionKeys.Undo] = "Undo clip cutting",
        [ActionKeys.Redo] = "Redo clip cutting",
        [ActionKeys.TimelineTaggingNodeSelectBackward] = "Previous Timeline tag",
        [ActionKeys.TimelineTaggingNodeSelectForward] = "Next Timeline tag",
        [ActionKeys.TimelineAddSegment] = "Add timeline segment",
        [ActionKeys.TimelineAddBookmark] = "Add timeline bookmark",
        [ActionKeys.Add] = "New live capture",
        [ActionKeys.ImportVideo] = "Import video",
        [ActionKeys.ExportFileWithDefaultRenderer] = "Export",
        [ActionKeys.ZoomTemplateToFit] = "Zoom template to fit",
        [ActionKeys.ZoomTemplateTo100Percent] = "Zoom template to 100%",
        [ActionKeys.JogWheelBackward] = $"Press: Previous clip{Environment.NewLine}Hold: -2x / -3x rewind",
        [ActionKeys.JogWheelForward] = $"Press: Next clip{Environment.NewLine}Hold: 2x / 3x fast forward",
        [ActionKeys.JogWheelSpeedChanger] = $"Press: Play/Pause{Environment.NewLine}Hold: 1/2x slow forward",
        [ActionKeys.AddClipToMultiView1] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView2] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView3] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView4] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView5] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView6] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView7] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView8] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView9] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView10] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView11] = AddClipToEdit,
        [ActionKeys.AddClipToMultiView12] = AddClipToEdit,
    };

    /// <summary>
    /// A const is fixed at compile time, so the Descriptions initializer above can use it even
    /// though it is declared later.
    /// </summary>
    private const string AddClipToEdit = "Add clip to edit";

    /// <summary>
    /// Fallback used by GetActionKey only when no layout entry matches the pressed key. Lookup
    /// depends on HotKey equality and hashing.
    /// </summary>
    private static readonly Dictionary<HotKey, ActionKeys> FKeyMap = new()
    {
            {new HotKey(Key.F1), ActionKeys.AddClipToMultiView1},
            {new HotKey(Key.F2), ActionKeys.AddClipToMultiView2},
            {new HotKey(Key.F3), ActionKeys.AddClipToMultiView3},
            {new HotKey(Key.F4), ActionKeys.AddClipToMultiView4},
            {new HotKey(Key.F5), ActionKeys.AddClipToMultiView5},
            {new HotKey(Key.F6), ActionKeys.AddClipToMultiView6},
            {new HotKey(Key.F7), ActionKeys.AddClipToMultiView7},
            {new HotKey(Key.F8), ActionKeys.AddClipToMultiView8},
            {new HotKey(Key.F9), ActionKeys.AddClipToMultiView9},
            {new HotKey(Key.F10), ActionKeys.AddClipToMultiView10},
            {new HotKey(Key.F11), ActionKeys.AddClipToMultiView11},
            {new HotKey(Key.F12), ActionKeys.AddClipToMultiView12},
    };

    public static IEnumerable<ActionKeys> GetAllAssignedActionKeys()
    {
        // Returns every action that currently has a description, including actions added later
        // through SetDescription.
        return Descriptions.Keys.Distinct();
    }

    public static string Description(this ActionKeys actionKey)
    {
        // A linear scan over the pairs. For an action with no entry, FirstOrDefault returns the
        // default pair, so the result is null rather than an exception.
        return Descriptions.FirstOrDefault(x => x.Key == actionKey).Value;
    }

    public static void SetDescription(this ActionKeys actionKey, string description)
    {
        // The indexer adds or overwrites the entry. Because the dictionary is static, the new text
        // is seen by all later Description and GetAllAssignedActionKeys calls.
        Descriptions[actionKey] = description;
    }

    public static bool IsRepeatable(this ActionKeys actionKey)
    {
        // True if the action is in any of the three sets. For example, SlowRewind is in both
        // RepeatableActions and PressAndHoldActions, TrimEndBack is only in RepeatableActions, and
        // PlaybackTogglePause is in none, so it returns false.
        return RepeatableActions.Contains(actionKey) || PressAndHoldActions.Contains(actionKey) || KeyUpAndDownActions.Contains(actionKey);
    }

    public static bool IsOnKeyUp(this ActionKeys actionKey)
    {
        // Example: Rewind (key up and down) and FastForward2x (press and hold) return true, and
        // Cue returns false.
        return KeyUpActions.Contains(actionKey);
    }

    public static bool IsPressAndHold(this ActionKeys actionKey)
    {
        return PressAndHoldActions.Contains(actionKey);
    }

    /// <summary>
    /// Lists the same twelve actions as the values of FKeyMap; both must change together.
    /// </summary>
    public static bool IsAssignedToFKey(ActionKeys key) =>
        key switch
        {
            ActionKeys.AddClipToMultiView1 => true,
            ActionKeys.AddClipToMultiView2 => true,
            ActionKeys.AddClipToMultiView3 => true,
            ActionKeys.AddClipToMultiView4 => true,
            ActionKeys.AddClipToMultiView5 => true,
            ActionKeys.AddClipToMultiView6 => true,
            ActionKeys.AddClipToMultiView7 => true,
            ActionKeys.AddClipToMultiView8 => true,
            ActionKeys.AddClipToMultiView9 => true,
            ActionKeys.AddClipToMultiView10 => true,
            ActionKeys.AddClipToMultiView11 => true,
            ActionKeys.AddClipToMultiView12 => true,
            _ => false
        };

    public static ActionKeys GetUserActionKey(this IAppActionService appActionService, HotKey key)
    {
        // Resolves the key against the user-editable layout.
        return GetActionKey(key, appActionService.Actions);
    }

    public static ActionKeys GetSystemActionKey(this IAppActionService appActionService, HotKey key)
    {
        // Resolves the key against the system layout instead of the user one.
        return GetActionKey(key, appActionService.SystemActions);
    }

    private static ActionKeys GetActionKey(HotKey key, AppActionLayout layout)
    {
        // An empty hotkey never matches, so no layout search is done.
        if (key == HotKey.None)
        {
            return ActionKeys.None;
        }

        // Escape maps to exiting full screen before either layout is consulted, so no layout
        // binding can override it.
        if (key == Key.Escape)
        {
            return ActionKeys.MediaPlayerExitFullScreen;
        }
        
        AppAction? action = null;
        // On a platform without Cmd, Ctrl+X is first looked up as Cmd+X, so layouts written with
        // Cmd bindings also work. For example, if Cmd+Z is bound to Undo, pressing Ctrl+Z returns
        // Undo.
        if (key.CtrlPressed && !key.IsCmdAvailableOnPlatform)
        {
            var keyWithCmd = key.ReplaceCtrlWithCmd();

            var actionForCmd = layout.FirstOrDefault(x => x.Key == keyWithCmd || x.AlternativeKey == keyWithCmd);
            // A Cmd match bound to ActionKeys.None is ignored, and the lookup continues with the
            // key as pressed.
            if (actionForCmd is not null && actionForCmd.ActionKey != ActionKeys.None)
            {
                key = keyWithCmd;
                action = actionForCmd;
            }
        }
        
        // Runs only when the Cmd retry found nothing. It matches either the primary or the
        // alternative binding and takes the first entry in layout order.
        action ??= layout.FirstOrDefault(x => x.Key == key || x.AlternativeKey == key);
        
        // A matched layout entry wins even when its action is None. The F-key map is used only
        // when no entry matches at all. For example, an unbound F3 gives AddClipToMultiView3.
        return action is not null ? action.ActionKey 
            :  FKeyMap.ContainsKey(key) ? FKeyMap[key] 
            : ActionKeys.None;
    }

    public static string GetDescription(this IAppActionService appActionService, ActionKeys actionId)
    {
        // User bindings are checked before system ones. An empty result from the helper means no
        // usable binding, so the next layout is tried.
        var description = GetDescription(appActionService.Actions.FirstOrDefault(x => x.ActionKey == actionId));
        if (!string.IsNullOrEmpty(description))
        {
            return description;
        }

        description = GetDescription(appActionService.SystemActions.FirstOrDefault(x => x.ActionKey == actionId));
        if (!string.IsNullOrEmpty(description))
        {
            return description;
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds a hint with a leading space and parentheses, ready to append to a label. A missing
    /// action or one with no keys yields an empty string.
    /// </summary>
    private static string GetDescription(this AppAction? appAction)
    {
        if (appAction is null
            || (appAction.Key == HotKey.None && appAction.AlternativeKey == HotKey.None))
        {
            return string.Empty;
        }

        if (appAction.Key != HotKey.None && appAction.AlternativeKey != HotKey.None)
        {
            // "/" paired with "NumPad /" collapses to a single " (/)" instead of listing both.
            if (
                (appAction.KeyDescription == "/" && appAction.AlternativeKeyDescription == "NumPad /")
                || (appAction.AlternativeKeyDescription == "/" && appAction.KeyDescription == "NumPad /")
            ) 
            {
                return " (/)"; // too late for UI break, don't want to do yet another renaming exercise
            }

            // When a slash would run into the separator, " or " is used instead. For example,
            // "Ctrl+/" and "Q" give " (Ctrl+/ or Q)", while "A" and "B" give " (A/B)".
            var separatorString = appAction.KeyDescription.EndsWith("/") || appAction.AlternativeKeyDescription.StartsWith("/")
                ? " or "
                : "/";
            return $" ({appAction.KeyDescription}{separatorString}{appAction.AlternativeKeyDescription})";
        }

        // Only one binding is set here; whichever one it is gets shown.
        var description = appAction.Key != HotKey.None ? appAction.KeyDescription : appAction.AlternativeKeyDescription;
        
        return " (" + description + ")";
    }

    public static (string primary, string secondary) GetRawDescriptions(this IAppActionService appActionService, ActionKeys actionId)
    {
        // Searches only the user layout, not the system layout, and returns the unformatted
        // descriptions.
        var appAction = appActionService.Actions.FirstOrDefault(x => x.ActionKey == actionId);
        
        if (appAction is null
            || (appAction.Key == HotKey.None && appAction.AlternativeKey == HotKey.None))
        {
            return (string.Empty, string.Empty);
        }

        return (appAction.KeyDescription, appAction.AlternativeKeyDescription);
    }

    public static HotKey? TryGetHotkeyForAppAction(this IAppActionService appActionService, ActionKeys actionKey)
    {
        // Prefers the primary key, then the alternative. It returns null when the action is absent
        // or has neither key.
        var action = appActionService.Actions.Get(actionKey);
        if (action is null)
        {
            return null;
        }

        if (action.Key != HotKey.None)
        {
            return action.Key;
        }

        if (action.AlternativeKey != HotKey.None)
        {
            return action.AlternativeKey;
        }

        return null;
    }
}
