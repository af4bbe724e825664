/*
 * Wraps a media sync entry for drag and drop, exposing its title with no descriptor.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;

namespace Pelberia.Editor.ViewModel.Panels;

public class DraggableMediaRowDecorator(AssetMediaSyncViewModel content) : IDraggableContent
{
	private readonly AssetMediaSyncViewModel _content = content;

	public string DragTitle => _content.Title;
	/// <summary>
	/// The descriptor is always empty.
	/// </summary>
	public string DragDescriptor => string.Empty;
	object IDraggableContent.Content => _content;
}
