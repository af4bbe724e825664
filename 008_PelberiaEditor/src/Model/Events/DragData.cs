using System;
using System.Threading.Tasks;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Events;

/// <summary>
/// Base for dragged items; derived types carry the payload, this holds shared drag state and an
/// optional source veto.
/// </summary>
public abstract class DragData
{
    /// <summary>
    /// Modifier keys held during the drag.
    /// </summary>
    public ModifierKeys ModifierKeys { get; set; }


    /// <summary>
    /// When specified, this callback will be called before dropping anything.
    /// If returned true, continue with drag'n'drop.
    /// Otherwise, abort drag and drop.
    /// </summary>
    public Func<Task<bool>>? ConfirmDropBySource { get; set; }
}
