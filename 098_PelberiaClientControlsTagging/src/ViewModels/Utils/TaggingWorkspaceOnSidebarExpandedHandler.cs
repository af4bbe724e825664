/*
 * Keeps what the user was looking at when the sidebar opens or closes. Just before
 * IsSideBarExpanded changes, it stores the visible area in scroll coordinates and the current
 * horizontal scale. When the flag or the viewport then changes, it refits that area to the new
 * viewport width, but only if the sidebar is visible and the properties panel is docked. The
 * stored area is used once and then cleared. Disposing ends both subscriptions.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using ReactiveUI;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Utils;

public sealed class TaggingWorkspaceOnSidebarExpandedHandler : IDisposable
{
    /// <summary>
    /// Visible area in scaled scroll coordinates plus the scale it was captured at. Null when no
    /// restore is pending.
    /// </summary>
    private (SKRect viewingArea, float scale)? _viewingAreaBeforeSidebarChange;
    private readonly CompositeDisposable _disposables = new();

    public TaggingWorkspaceOnSidebarExpandedHandler(TaggingCanvasViewModel taggingVm)
    {
        // PropertyChanging fires before the flag changes, so the offsets and viewport read here
        // still describe the old layout.
        taggingVm.ObservePropertyChanging()
            .Where(o => o.EventArgs.PropertyName == nameof(TaggingCanvasViewModel.IsSideBarExpanded)
                        && taggingVm.ScrollViewModel != null)
            .Subscribe(o =>
            {
                var x = (float)taggingVm.ScrollViewModel.HorizontalOffset;
                var y = (float)taggingVm.ScrollViewModel.VerticalOffset;
                _viewingAreaBeforeSidebarChange = (new SKRect(x, y, x + taggingVm.ScrollViewModel.ViewPort.Width, y + taggingVm.ScrollViewModel.ViewPort.Height), taggingVm.Scale.X);
            })
            .DisposeWith(_disposables);


        // WhenAnyValue also emits the current values on subscribe. That first emission is filtered
        // out because nothing is stored yet.
        taggingVm.WhenAnyValue(x => x.IsSideBarExpanded, x => x.ScrollViewModel.ViewPort)
            .Select(o => (IsSideBarVisible: taggingVm.IsSideBarVisible, IsPropertiesDocked: taggingVm.IsPropertiesDocked, IsSideBarExpanded: o.Item1, ViewPort: o.Item2))
            .Where(val =>
                val.IsSideBarVisible &&
                val.IsPropertiesDocked &&
                _viewingAreaBeforeSidebarChange is { viewingArea.IsEmpty: false } &&
                !IsSameSize(val.ViewPort, _viewingAreaBeforeSidebarChange.Value.viewingArea.Size, 0.01F))
            .Subscribe(v =>
            {
                var saveScale = _viewingAreaBeforeSidebarChange.Value.scale;
                var r = _viewingAreaBeforeSidebarChange.Value.viewingArea;
                // Dividing by the old scale gives unscaled canvas coordinates. For example, area
                // (100, 50, 900, 650) at scale 2 becomes (50, 25, 450, 325). With a new viewport
                // 600 wide, the refit scale is 600 / 400 = 1.5.
                var rect = new SKRect(r.Left / saveScale, r.Top / saveScale, (r.Left + r.Width) / saveScale, (r.Top + r.Height) / saveScale);
                taggingVm.ZoomToFitAndBringToView(rect, TaggingCanvasScalingExtensions.ScaleToFitRatioStrategy.Width);
                _viewingAreaBeforeSidebarChange = null;
                //Width = W1 / Scale1, Width = ViewPortNew.Width / Scale2 => Scale2 = Scale1 * ViewPortNew.Width / W1
            })
            .DisposeWith(_disposables);
    }

    private static bool IsSameSize(SKSize rectA, SKSize rectB, float epsilon)
    {
        return Math.Abs(rectA.Width - rectB.Width) <= epsilon && Math.Abs(rectA.Height - rectB.Height) <= epsilon;
    }

    public void Dispose()
    {
        _disposables?.Dispose();
    }
}
