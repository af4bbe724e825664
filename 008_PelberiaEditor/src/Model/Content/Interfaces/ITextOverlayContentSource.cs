namespace Pelberia.Editor.Model.Content.Interfaces;

/// <summary>
/// Export content that can also supply text overlay content.
/// </summary>
public interface ITextOverlayContentSource : IExportContent
{
    /// <summary>
    /// Retrieves current content TextOverlayContent.
    /// </summary>
    ITextOverlayContent GetTextOverlayContent();
}
