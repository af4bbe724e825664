/*
 * Holds the tag names attached to each hotkey usage measurement.
 */
namespace Pelberia.Editor.View.Telemetry;

public static class Keys
{
    public static class Properties
    {
        public static readonly string HotkeyAction = "hotkey.action";
        public static readonly string HotkeyGesture = "hotkey.gesture";
        public static readonly string UserId = "user.id";
        public static readonly string UserTeam = "user.team.name";
    }
}
