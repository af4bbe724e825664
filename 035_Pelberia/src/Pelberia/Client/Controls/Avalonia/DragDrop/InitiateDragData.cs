/*
 * Carries the modifier keys held and the pointer location at the moment a drag starts. Both are
 * fixed at construction.
 */
using Avalonia;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public class InitiateDragData
{
    public ModifierKeys ModifierKeys { get; }
    public Point Location { get; }

    public InitiateDragData(ModifierKeys modifierKeys, Point location)
    {
        ModifierKeys = modifierKeys;
        Location = location;
    }
}
