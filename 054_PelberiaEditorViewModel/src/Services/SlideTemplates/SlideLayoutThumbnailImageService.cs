/*
 * Manages cached PNG thumbnails for slide layout templates, stored in the image cache folder under
 * a file name built from the template id. GetOrCreate returns the path of an existing file or
 * renders a new one. To render, it deserializes the template JSON and downloads its images, then
 * adjusts each shape configuration with local image paths and placeholder text. It builds the
 * shapes in OrderId order and draws them with the Skia renderer. Delete removes the file for an
 * id, and failures while creating or deleting are logged as warnings instead of thrown.
 */
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data.Utils;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.TextOverlay;
using Pelberia.Editor.ViewModel.Interfaces;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services.SlideTemplates;

public class SlideLayoutThumbnailImageService : ISlideLayoutThumbnailImageService
{
    private IStorageLocator _storageLocator;
    private IFileSystemHelper _fileSystemHelper;
    private ITextOverlayDeserializer _textOverlayDeserializer;
    private ITextOverlayShapeFactory _shapeFactory;
    private ISkiaShapesRenderer _skiaShapesRenderer;
    private ITextOverlayImageDownloader _imageDownloader;

    public SlideLayoutThumbnailImageService(
        IStorageLocator storageLocator,
        IFileSystemHelper fileSystemHelper,
        ITextOverlayDeserializer textOverlayDeserializer,
        ITextOverlayShapeFactory shapeFactory,
        ISkiaShapesRenderer skiaShapesRenderer,
        ITextOverlayImageDownloader imageDownloader)
    {
        _storageLocator = storageLocator;
        _fileSystemHelper = fileSystemHelper;
        _textOverlayDeserializer = textOverlayDeserializer;
        _shapeFactory = shapeFactory;
        _skiaShapesRenderer = skiaShapesRenderer;
        _imageDownloader = imageDownloader;
    }

    public async Task<string> GetOrCreate(Guid templateId, string templateDataJson)
    {
        // An empty path, which comes from an empty id or a missing image cache location, means no
        // thumbnail can exist, so an empty string is returned.
        var thumbnailPath = GetThumbnailPath(templateId);

        if (string.IsNullOrWhiteSpace(thumbnailPath))
        {
            return string.Empty;
        }

        if (_fileSystemHelper.FileExists(thumbnailPath))
        {
            return thumbnailPath;
        }

        // The path is returned whether or not a file got written, since creation logs its errors
        // and may stop early on empty input.
        await TryCreateThumbnail(templateDataJson, thumbnailPath);

        return thumbnailPath;
    }

    public void Delete(Guid templateId)
    {
        var thumbnailPath = GetThumbnailPath(templateId);

        if (string.IsNullOrWhiteSpace(thumbnailPath))
        {
            return;
        }

        try
        {
            _fileSystemHelper.FileDelete(thumbnailPath);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to delete thumbnail at {ThumbnailPath}", thumbnailPath);
        }
    }

    private string GetThumbnailPath(Guid templateId)
    {
        if (templateId == Guid.Empty)
        {
            return string.Empty;
        }

        var imageCachePath = _storageLocator?.ImageCache;

        if (string.IsNullOrWhiteSpace(imageCachePath))
        {
            return string.Empty;
        }

        // The N format gives 32 hex digits with no hyphens, so each id maps to one file name.
        return Path.Combine(imageCachePath, $"slide_{templateId:N}.png");
    }

    private async Task TryCreateThumbnail(string templateDataJson, string thumbnailPath)
    {
        try
        {
            DeserializeTemplateShapes(templateDataJson, out var templateShapes, out var backgroundColor);

            // A template with no overlays produces no file.
            if (templateShapes is null || templateShapes.Count == 0)
            {
                return;
            }

            await _imageDownloader.DownloadImages(templateShapes);

            // Entries without data or configuration are dropped. Each remaining configuration is
            // adjusted in place before the factory builds a shape from its type, a new id, the
            // configuration and the bounds, and OrderId sets the drawing order.
            var shapes = templateShapes
                .Select(x => x.Data)
                .Where(static x => x?.ShapeConfiguration is not null)
                .Tap(img =>
                {
                    VisitShapeConfiguration(img.ShapeConfiguration);
                })
                .OrderBy(x => x.ShapeConfiguration.OrderId)
                        .Select(x =>
                            _shapeFactory.Create(x!.Type, Guid.NewGuid(), x.ShapeConfiguration, x.Bounds))
                        .ToArray();

            if (shapes.Length == 0)
            {
                return;
            }

            // The thumbnail is rendered at the full overlay canvas size, not scaled down.
            var pngBytes = _skiaShapesRenderer.RenderPng(shapes, backgroundColor, TextOverlayDefaults.CanvasSize);
            var directoryPath = Path.GetDirectoryName(thumbnailPath);

            // Without a directory part, nothing is written.
            if (!string.IsNullOrWhiteSpace(directoryPath))
            {
                _fileSystemHelper.DirectoryEnsureExists(directoryPath);

                // FileMode.Create overwrites any existing file at the path.
                using var stream = _fileSystemHelper.CreateFileStream(
                    thumbnailPath,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.None);

                stream.Write(pngBytes, 0, pngBytes.Length);
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to generate thumbnail at {ThumbnailPath}", thumbnailPath);
        }
    }

    private void VisitShapeConfiguration(IShapeConfiguration shapeConfiguration)
    {
        // Image shapes are pointed at the copy in the image cache that has the same file name as
        // the stored path.
        if (shapeConfiguration is IImageConfiguration imageShape &&
            !string.IsNullOrWhiteSpace(imageShape.ImagePath))
        {
            var cachePath = _storageLocator.ImageCache;
            imageShape.ImageRuntimePath = Path.Combine(cachePath, Path.GetFileName(imageShape.ImagePath));
        }

        // Title slide text boxes get fixed placeholder text by role, so the thumbnail shows sample
        // words instead of real content; other roles get empty text.
        if (shapeConfiguration is ITitleSlideTextBoxShapeConfiguration titleSlideTextBox)
        {
            titleSlideTextBox.Text = titleSlideTextBox.Role switch
            {
                TitleSlideTextRole.Title => "Title Slide",
                TitleSlideTextRole.Comment => "Notes",
                _ => string.Empty
            };
        }
    }

    private void DeserializeTemplateShapes(
        string templateDataJson,
        out List<TextOverlayData> textOverlays,
        out SKColor backgroundColor)
    {
        var template = _textOverlayDeserializer.Deserialize(templateDataJson);
        textOverlays = template.TextOverlays;

        // A missing background colour renders as transparent.
        backgroundColor = template.BackgroundColor ?? SKColors.Transparent;
    }
}
