/*
 * Telemetry name constants. Properties holds attribute keys written as dotted area.name strings,
 * and Activities holds activity names nested by feature area. They are static readonly rather than
 * const, so they cannot appear in attribute arguments or switch case labels.
 */
namespace Pelberia.Editor.Infrastructure.Telemetry;

public static class Keys
{
    public static class Properties
    {
        public static readonly string Description = "event.description";
        public static readonly string EditType = "edit.type";
        public static readonly string EditViewType = "edit.view_type";
        public static readonly string Enabled = "event.enabled";
        public static readonly string Handled = "event.handled";
        public static readonly string TrimActionType = "trim.action_type";
        public static readonly string TrimRangeType = "trim.range_type";
        public static readonly string OptionsLegacyCaching = "options.legacy_caching";
        public static readonly string HotkeyAction = "hotkey.action";
        public static readonly string HotkeyGesture = "hotkey.gesture";
        public static readonly string UserId = "user.id";
        public static readonly string UserTeam = "user.team";
    }

    /// <summary>
    /// Each activity string carries the prefix of its enclosing class, e.g. Trim.ClipTrim is
    /// trim.clip_trim, so the nesting and the string agree.
    /// </summary>
    public static class Activities
    {
        public static class Infrastructure
        {
            public static readonly string SetViewMode = "infrastructure.set_view_mode";
            public static readonly string Hotkeys = "infrastructure.hotkey.press";
            public static readonly string ConfigLoad = "infrastructure.config_load";
        }

        public static class Trim
        {
            public static readonly string ClipTrim = "trim.clip_trim";
        }

        public static class CowboyRemote
        {
            public static readonly string ButtonPressed = "cowboy_remote.button_pressed";
        }
    }
}
