namespace Pelberia.Editor.Infrastructure.Telemetry;

/// <summary>
/// Semantic property key names used when attaching metadata to telemetry events.
/// </summary>
public static class Keys
{
    /// <summary>
    /// Key strings attached to telemetry events; renaming one splits the data recorded under the
    /// old name from the new.
    /// </summary>
    public static class Properties
    {
        public static readonly string HotkeyAction = "hotkey.action";
        public static readonly string HotkeyGesture = "hotkey.gesture";
        public static readonly string UserId = "user.id";
        public static readonly string UserTeam = "user.team";
    }
}
