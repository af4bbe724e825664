/*
 * Drag payload for the timeline. It records whether a row is being dragged, plus the ids of the
 * dragged edit and of the edit under the pointer. Feedback text can be set only by subclasses, and
 * every drop is accepted unless CanAcceptDrop is overridden.
 */
using SkiaSharp;
using Serilog;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline.ViewModels;

/// <summary>
/// Callers must pass the dragged-over edit id before the dragged edit id, which is the reverse of
/// the property order below.
/// </summary>
public class TimelineDragEventData(ModifierKeys modifierKeys, SKPoint location, object data, bool isRow, string? draggedOverEditId, string? draggedEditId)
    : DragEventData(modifierKeys, location, data)
{
    public bool IsRow { get; } = isRow;
    public string? DraggedEditId { get; } = draggedEditId;
    public string? DraggedOverEditId { get; } = draggedOverEditId;
    public string? DragDataFeedback { get; protected set; }

    public virtual bool CanAcceptDrop(DropData dropData)
    {
        return true;
    }
}
