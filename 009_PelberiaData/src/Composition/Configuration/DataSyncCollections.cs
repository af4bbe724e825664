/*
 * Holds per-area on/off switches that choose which collections take part in data sync. Each area
 * is a record of booleans, and a new settings object starts every area at its None value. Callers
 * enable an area by assigning another record, such as All or one built with chosen flags.
 */
namespace Pelberia.Data.Composition.Configuration;

public class DataSyncCollections
{
    public CommonFlags Common { get; set; } = CommonFlags.None;
    public SportFlags  Sport  { get; set; } = SportFlags.None;
    public SecurityFlags Security  { get; set; } = SecurityFlags.None;
    public EditorFlags Editor { get; set; } = EditorFlags.None;
    public TaggingFlags Tagging { get; set; } = TaggingFlags.None;
}

public record CommonFlags(bool AppData, bool Assets, bool ClipWatched)
{
    /// <summary>
    /// None and All build a new record on each read, but records compare by value, so two reads
    /// still compare equal.
    /// </summary>
    public static CommonFlags None => new(false, false, false);
    public static CommonFlags All  => new(true, true, true);
}

public record SportFlags(bool Sports)
{
    public static SportFlags None => new(false);
    public static SportFlags All  => new(true);
}

public record SecurityFlags(bool Users)
{
    public static SecurityFlags None => new(false);
    public static SecurityFlags All  => new(true);
}

public record EditorFlags(bool Edits, bool Clips, bool Slides, bool Overlays, bool EditsFolders, bool PracticeSessions, bool GenericItems, bool EditorFolders, bool ChatMessages)
{
    public static EditorFlags None => new(false, false, false, false, false, false, false, false, false);
    public static EditorFlags All  => new(true, true, true, true, true, true, true, true, true);
}
