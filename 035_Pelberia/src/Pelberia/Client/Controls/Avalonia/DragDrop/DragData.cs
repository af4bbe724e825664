/*
 * Base for drag payloads: modifier keys and an optional async drop confirmation by the source.
 */
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public abstract class DragData
{
	public ModifierKeys ModifierKeys { get; set; }
	public Func<Task<bool>>? ConfirmDropBySource { get; set; }
}
