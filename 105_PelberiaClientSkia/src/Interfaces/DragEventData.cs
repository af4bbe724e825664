/*
 * Carries the pointer position, modifier keys and payload for a drag; only the payload can change
 * after construction.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Skia.Interfaces;

public class DragEventData
{
    public SKPoint Location { get; }
    public object? Data { get; set; }
    public ModifierKeys ModifierKeys { get; }

    public DragEventData(ModifierKeys modifierKeys, SKPoint location, object data)
    {
        ModifierKeys = modifierKeys;
        Location = location;
        Data = data;
    }
}
