/*
 * Decides whether a click on the tagging canvas opens a context menu, and builds that menu. While
 * the canvas view model is read-only, both decision methods return false with no hit item.
 * Otherwise they map the click through AdjustLocationWithScaleAndOffset, hit-test shapes with
 * GetHitShape and hand back the hit item. GetMenuControl forwards the raw click to the canvas
 * host, then asks a factory for the menu view at the adjusted location; it resolves that factory
 * from the container on each call.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Avalonia.ViewHosts;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Client.Controls.Tagging.Avalonia.ContextMenu;

public class TaggingCanvasContextMenuProvider : BaseSkiaContextMenuProvider
{
    private readonly SkiaCanvasHost _skiaCanvas;
    private readonly TaggingCanvasViewModel _taggingCanvasVM;
    private readonly IDependencyInjectionContainer _diContainer;

    /// <summary>
    /// The frame goes to the base class without a check here; the other three arguments throw
    /// ArgumentNullException when null.
    /// </summary>
    public TaggingCanvasContextMenuProvider(
        SkiaCanvasHost skiaCanvas, 
        Grid canvasFrame, 
        TaggingCanvasViewModel canvasViewModel, 
        IDependencyInjectionContainer diContainer) : base(canvasFrame)
    {
        _diContainer = diContainer ?? throw new ArgumentNullException(nameof(diContainer));
        _skiaCanvas = skiaCanvas ?? throw new ArgumentNullException(nameof(skiaCanvas));
        _taggingCanvasVM = canvasViewModel ?? throw new ArgumentNullException(nameof(canvasViewModel));
    }

    public override async Task<Control> GetMenuControl(MouseEventData rightClickData, object? itemHit)
    {
        // The canvas receives the unadjusted event data, while the factory below gets the location
        // converted through scale and offset.
        _skiaCanvas.ForwardMouseDown(rightClickData);
        return await _diContainer.GetService<ITaggingShapesContextMenuViewFactory>()
            .CreateContextMenuView(_taggingCanvasVM, _taggingCanvasVM.AdjustLocationWithScaleAndOffset(rightClickData.Location), itemHit);
    }

    public override bool ShouldOpenMenuOnLeftClick(MouseEventData rightClickData, out object? itemHit)
    {
        if (_taggingCanvasVM.IsReadOnly)
        {
            itemHit = null;
            return false;
        }

        var location = _taggingCanvasVM.AdjustLocationWithScaleAndOffset(rightClickData.Location);
        // The second result of the hit test is discarded; only the shape itself decides whether
        // the menu opens.
        itemHit = _taggingCanvasVM.GetHitShape(location, out _);

        // Left click opens a menu only on the add button of a shell shape that is not activated;
        // every other hit, or no hit, returns false.
        if (itemHit is ShellShape { IsActivated: false } shellShape && shellShape.HitTestAddButton(location))
        {
            return true;
        }

        return false;
    }

    public override bool ShouldOpenMenuOnRightClick(MouseEventData rightClickData, out object? itemHit)
    {
        if (_taggingCanvasVM.IsReadOnly)
        {
            itemHit = null;
            return false;
        }

        itemHit = _taggingCanvasVM.GetHitShape(_taggingCanvasVM.AdjustLocationWithScaleAndOffset(rightClickData.Location), out _);

        // True for empty space, for any hit that is not a ButtonShape, for a button that is not
        // activated, and for a sustained-label button even when activated. It is false only for an
        // activated ButtonShape that is not a sustained label, so right-clicking such a button
        // opens no menu here.
        if (itemHit is null ||
            itemHit is not ButtonShape buttonShape ||
            (!buttonShape.IsActivated ||
             TaggingCanvasViewModel.IsSustainedLabelShape(buttonShape)))
        {
            return true;
        }

        return false;
    }
}
