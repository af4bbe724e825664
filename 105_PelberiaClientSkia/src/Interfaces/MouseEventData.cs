/*
 * Describes one mouse event: position, click count, button, modifiers, drag and click-range flags.
 * All but Location are fixed after construction.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Skia.Interfaces;

public class MouseEventData
{
    public SKPoint Location { get; set; }
    public int ClickCount { get; }
    public ModifierKeys ModifierKeys { get; }
    public bool IsDragging { get; }
    public bool IsWithinClickRange { get; }
    public MouseButton Button { get; }

    /// <summary>
    /// Defaults to a single left click at the origin, inside click range, with no modifiers and no
    /// drag.
    /// </summary>
    public MouseEventData() : this(new SKPoint(0, 0))
    {
    }

    public MouseEventData(SKPoint location, int clicks = 1, MouseButton button = MouseButton.Left, bool isWithinClickRange = true, ModifierKeys modifiers = ModifierKeys.None, bool isDragging = false)
    {
        this.Location = location;
        this.ClickCount = clicks;
        this.ModifierKeys = modifiers;
        this.IsDragging = isDragging;
        this.Button = button;
        this.IsWithinClickRange = isWithinClickRange;
    }

    /// <summary>
    /// Builds a new instance with the same six values, so changing Location on the copy leaves this
    /// one untouched.
    /// </summary>
    public MouseEventData Clone()
    {
        return new MouseEventData(this.Location, this.ClickCount, this.Button, this.IsWithinClickRange, this.ModifierKeys, this.IsDragging);
    }
}
