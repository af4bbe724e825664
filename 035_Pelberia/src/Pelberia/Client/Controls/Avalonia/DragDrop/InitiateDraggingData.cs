/*
 * Holds the modifier keys held when dragging begins, fixed at construction and without a location.
 */
using Avalonia.Controls;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public class InitiateDraggingData
{
    public ModifierKeys ModifierKeys { get; }
    
    public InitiateDraggingData(ModifierKeys modifierKeys)
    {
        ModifierKeys = modifierKeys;
    }
}
