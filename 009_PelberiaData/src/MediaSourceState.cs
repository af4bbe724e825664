/*
 * Wraps a MediaSource as model state; equality accepts only other MediaSourceState objects and
 * then defers to the base comparison.
 */
using LanvaLix.Editor;

namespace Pelberia.Data;

public class MediaSourceState : ModelState<MediaSource>
{
    public MediaSourceState(MediaSource data) : base(data)
    {
    }

    public override bool Equals(object? obj)
    {
        if (obj is not MediaSourceState state)
        {
            return false;
        }
        // The type check above means a base ModelState holding the same data is never equal to
        // this object.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
