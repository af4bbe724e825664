/*
 * Stores how far a clip was watched, keyed by ClipId, and converts to and from the ClipWatched
 * model by copying its two fields.
 */
using LanvaLix.Editor;

namespace Pelberia.Data.Entities;

public class ClipWatchedEntity : BaseDataEntity
{
    public ClipWatchedEntity()
    {
    }

    public ClipWatchedEntity(ClipWatched clipWatched)
    {
        ClipId = clipWatched.ClipId;
        WatchedPercent = clipWatched.WatchedPercent;
    }

    public uint WatchedPercent { get; set; }
    public string ClipId { get; set; }

    public ClipWatched ToClipWatched()
    {
        return new ClipWatched
        {
            ClipId = ClipId,
            WatchedPercent = WatchedPercent
        };
    }

    /// <summary>
    /// ClipId doubles as Id, so two entries for the same clip compare equal.
    /// </summary>
    public override string Id => ClipId;

    public override string GetDescriptor()
    {
        return $"ClipId:'{ClipId}' Watched percent:'{WatchedPercent}'";
    }
}
