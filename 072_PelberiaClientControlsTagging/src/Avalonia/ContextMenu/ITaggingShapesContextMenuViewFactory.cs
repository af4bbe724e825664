using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.Avalonia.ContextMenu;

/// <summary>
/// Builds the context menu of a tagging canvas for the place clicked (canvas coordinates) and the
/// shape hit there, if any.
/// </summary>
public interface ITaggingShapesContextMenuViewFactory
{
    Task<Control> CreateContextMenuView(TaggingCanvasViewModel taggingCanvas, SKPoint location, object itemHit);
}
