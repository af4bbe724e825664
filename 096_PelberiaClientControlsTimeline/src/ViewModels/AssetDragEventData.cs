/*
 * Drag payload for assets that accepts every drop unless a subclass overrides CanAcceptDrop.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline.ViewModels;

public class AssetDragEventData(ModifierKeys modifierKeys, SKPoint location, object data)
    : DragEventData(modifierKeys, location, data)
{
    public virtual bool CanAcceptDrop(DropData dropData)
    {
        return true;
    }
}
