using System;

namespace Pelberia.Controls
{
    /// <summary>
    /// Which of the parent's bounds (less <see cref="ControlBoundsHelper"/>'s padding) a control takes
    /// as its own size. Flags: MinOfWidthOrHeight makes both the smaller of the two, and
    /// UseTemplatedParent measures the templated parent instead of the logical parent.
    /// </summary>
    [Flags]
    public enum UpdateFromParentBoundsMode
    {
        None = 0,
        Width = 1,
        Height = 2,
        All = Width | Height,
        MinOfWidthOrHeight = 4,
        UseTemplatedParent = 8
    }
}
