using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

/// <summary>
/// Creates and deletes thumbnails of tagging canvases.
/// </summary>
public interface ITaggingCanvasThumbnailImageService
{
    /// <summary>
    /// Creates a thumbnail for the provided <paramref name="taggingTemplateRowViewModel"/>.
    /// </summary>
    /// <returns>The <see cref="Thumbnail"/> that can be used to control composition</returns>
    Task<Thumbnail> Create(TaggingTemplateRowViewModel taggingTemplateRowViewModel);

    /// <summary>
    /// Deletes the thumbnails for the provided <paramref name="templateIds"/>
    /// </summary>
    void Delete(IEnumerable<string> templateIds);
}
