/*
 * Turns one clip row into exported overlay images. The public entry accepts only
 * CustomerClipRowBaseViewModel content. The internal step builds a headless shape handler over a
 * new shape list and wraps it in a TextOverlayShapeController. It may load the row's stored
 * overlay, then asks the controller for the row's shapes and background colour. Those go to
 * TextOverlayImageGenerator, with the order number as the file-name suffix.
 */
using DynamicData;
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services;

public class ClipTextOverlayContentGenerator : ITextOverlayContentGenerator
{
    private readonly ITextOverlayRegistryService _overlayRegistry;
    private readonly IBulkTextOverlayService _bulkTextOverlayService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly ITextOverlayShapeFactory _textOverlayShapeFactory;

    public ClipTextOverlayContentGenerator(
        ITextOverlayRegistryService overlayRegistry,
        IBulkTextOverlayService bulkTextOverlayService,
        IUserConfigurationService userConfigurationService,
        ITextOverlayShapeFactory textOverlayShapeFactory)
    {
        _overlayRegistry = overlayRegistry;
        _bulkTextOverlayService = bulkTextOverlayService;
        _userConfigurationService = userConfigurationService;
        _textOverlayShapeFactory = textOverlayShapeFactory;
    }

    public async Task<IEnumerable<(string filename, TimeSpan startTime)>> GenerateTextOverlayContent(ITextOverlayContent content, int order, string path, TimeSpan contentEndTime)
    {
        if (content is CustomerClipRowBaseViewModel clipRowBaseViewModel)
        {
            return await GenerateTextOverlayContentInternal(clipRowBaseViewModel, order, path, contentEndTime);
        }

        // Any other ITextOverlayContent implementation is rejected with an exception instead of
        // producing an empty result.
        throw new NotSupportedException();
    }

    private async Task<IEnumerable<(string path, TimeSpan contentEndTime)>> GenerateTextOverlayContentInternal(CustomerClipRowBaseViewModel content, int order, string path, TimeSpan contentEndTime)
    {
        var shapes = new List<IShape>();

        var btoShapeHandler = new HeadlessBulkTextOverlayShapeHandler(
            _textOverlayShapeFactory,
            shapes,
            TextOverlayDefaults.CanvasSize);

        // The using declaration disposes the controller when this method returns, so it lives for
        // only one generation.
        using var textOverlayShapeController = new TextOverlayShapeController(
            _overlayRegistry,
            _textOverlayShapeFactory,
            _bulkTextOverlayService,
            _userConfigurationService.Options,
            btoShapeHandler,
            false);

        // Stored overlay JSON is loaded only when the row has some, or when the row is a slide
        // without an image; in every other case the shapes come from CreateShapes alone.
        if (content.HasTextOverlayJson || content is SlideRowViewModel { HasImage: false })
        {
            await textOverlayShapeController.Load(content.EditId, new global::Pelberia.Editor.Model.TextOverlay.TextOverlayWithClipId(content.GetModel()));
        }

        var (updated, _, contentShapes, bgColor) = textOverlayShapeController.CreateShapes(
            content,
            btoShapeHandler.Shapes,
            TextOverlayDefaults.CanvasSize);

        btoShapeHandler.Shapes.AddRange(contentShapes);

        // The row's order becomes the suffix string, so order 3 gives "3", and rows with different
        // orders pass different suffixes for the same path.
        var suffix = order.ToString();
        return TextOverlayImageGenerator.Generate(contentShapes, suffix, path, TextOverlayDefaults.CanvasSize, TextOverlayDefaults.ExportCanvasSize, contentEndTime, bgColor);
    }
}
