namespace Pelberia.Client.Controls.Skia.ViewModels;

/// <summary>
/// The clipboard that tagging canvases copy and paste shapes through.
/// </summary>
public interface ITaggingShapesClipboard : IShapesClipboard
{
}

/// <summary>
/// The clipboard that text overlay canvases copy and paste shapes through.
/// </summary>
public interface ITextOverlayShapesClipboard : IShapesClipboard
{
}
