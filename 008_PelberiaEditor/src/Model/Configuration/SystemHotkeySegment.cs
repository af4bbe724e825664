namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// Segment of a SystemHotkey shortcut display string.
    /// </summary>
    /// <param name="Text">The text segment (key badge or label).</param>
    /// <param name="IsBadge">True if this segment should be rendered as a key badge pill; false for plain text.</param>
    public record SystemHotkeySegment(string Text, bool IsBadge);
}
