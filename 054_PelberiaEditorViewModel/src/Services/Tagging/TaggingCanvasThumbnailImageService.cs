/*
 * Keeps one PNG thumbnail per tagging template in the storage locator's image cache, with the file
 * name built from the template id and its Updated time. Create reuses the file for the current
 * timestamp if it exists. Otherwise it removes every cached file for that id, loads the canvas
 * model through the loader, renders its shapes and writes the PNG. Failures while deleting or
 * rendering are logged and swallowed, so Create returns the expected path whether or not the file
 * was written.
 */
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public class TaggingCanvasThumbnailImageService : ITaggingCanvasThumbnailImageService
{
    private readonly IStorageLocator _storageLocator;
    private readonly IIOHandler _ioHandler;
    private readonly ITaggingModelLoader _taggingModelLoader;
    private readonly ISkiaShapesRenderer _skiaShapesRenderer;

    public TaggingCanvasThumbnailImageService(
        IStorageLocator storageLocator,
        IIOHandler ioHandler,
        ITaggingModelLoader taggingModelLoader,
        ISkiaShapesRenderer skiaShapesRenderer)
    {
        _storageLocator = storageLocator;
        _ioHandler = ioHandler;
        _taggingModelLoader = taggingModelLoader;
        _skiaShapesRenderer = skiaShapesRenderer;
    }

    public async Task<Thumbnail> Create(TaggingTemplateRowViewModel taggingTemplateRowViewModel)
    {
        var filename = GetFullFilename(taggingTemplateRowViewModel.DocumentRef);
        if (!_ioHandler.FileExists(filename))
        {
            // When the name for the current timestamp is missing, files for this id with any other
            // timestamp are stale, so they are cleared before rendering.
            TryDeleteOldFiles(taggingTemplateRowViewModel.DocumentRef.Id);
            var taggingCanvasModel = await _taggingModelLoader.Load(taggingTemplateRowViewModel.DocumentRef);
            if (taggingCanvasModel != null)
                TryCreateThumbnail(taggingCanvasModel, filename);
        }

        return new Thumbnail(taggingTemplateRowViewModel.DocumentRef.Id, filename);
    }

    private void TryCreateThumbnail(Client.Controls.Tagging.ViewModels.Persistence.TaggingCanvasModel taggingCanvasModel, string filename)
    {
        try
        {
            // Shapes reach the renderer sorted by Configuration.OrderId.
            var shapes = taggingCanvasModel.Shapes.OrderBy(x => x.Configuration.OrderId).ToList();
            
            // The size starts at 64 by 64 and grows to the furthest right and bottom edge of any
            // shape, measured from the origin. For example, shapes reaching only to right 200 and
            // bottom 50 give a 200 by 64 image.
            var maxSize = shapes.Aggregate(new SkiaSharp.SKPoint(64, 64), (acc, shp) => 
                new SkiaSharp.SKPoint(
                    Math.Max(acc.X, shp.Bounds.Right),
                    Math.Max(acc.Y, shp.Bounds.Bottom)));
            
            var thumbSize = new SkiaSharp.SKSize(maxSize);
            
            var image = _skiaShapesRenderer.RenderPng(shapes, taggingCanvasModel.BackgroundColor, thumbSize, 100);

            SaveToFile(image, filename, _ioHandler.FileOpenWrite);
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Cannot generate thumbnail {Filename}", filename);
        }
    }

    public void Delete(IEnumerable<string> templateIds)
    {
        foreach (var templateId in templateIds)
            TryDeleteOldFiles(templateId);
    }

    private void TryDeleteOldFiles(string taggingTemplateRefId)
    {
        try
        {
            // The id pattern is matched in the top level of the image cache only, and ToList
            // gathers the matches before any of them are deleted.
            _ioHandler
                .DirectoryGetFiles(_storageLocator.ImageCache, GetFilenamePattern(taggingTemplateRefId), SearchOption.TopDirectoryOnly)
                .ToList()
                .ForEach(_ioHandler.FileDelete);
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Cannot delete old thumbnail file(s) for {TaggingTemplateRefId}", taggingTemplateRefId);
        }
    }

    public string GetFullFilename(TaggingTemplateRef taggingTemplateRef)
    {
        // The timestamp has one-second resolution, so the name changes only when Updated moves to
        // a different second.
        return Path.Combine(_storageLocator.ImageCache, GetFilename(taggingTemplateRef.Id, taggingTemplateRef.Updated.ToString("yyyyMMddHHmmss")));
    }

    private static string GetFilenamePattern(string id)
    {
        // With "*" as the timestamp, the id "abc" gives the pattern "TT-abc-*.png".
        return GetFilename(id, "*");
    }

    private static string GetFilename(string id, string timestamp)
    {
        return $"TT-{id}-{timestamp}.png";
    }

    private static void SaveToFile(byte[] imageData, string filename, Func<string, FileStream> fileWriter)
    {
        IOHelper.EnsureDirectoryExists(filename);

        using var fileStream = fileWriter(filename);
        fileStream.Write(imageData, 0, imageData.Length);
    }
}
