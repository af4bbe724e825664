/*
 * Holds scroll offsets for content of size Extent seen through a ViewPort. Changing either size
 * recomputes both maxima as the non-negative overflow and re-clamps both offsets. The maxima in
 * turn drive the two scrollbar-visible flags. Offset setters clamp to between 0 and their maximum,
 * so every write lands inside the scrollable range. The subscriptions live in _disposables until
 * Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public class ScrollViewModel : ReactiveObject, IDisposable
{
    private readonly ObservableAsPropertyHelper<bool> _isVerticalScrollVisibleHelper;
    private readonly ObservableAsPropertyHelper<bool> _isHorizontalScrollVisibleHelper;
    private double _verticalOffset;
    private double _horizontalOffset;
    private double _horizontalMaximum;
    private double _verticalMaximum;
    private SKSize _extent;
    private SKSize _viewPort;

    public bool IsVerticalScrollVisible => _isVerticalScrollVisibleHelper.Value;

    public bool IsHorizontalScrollVisible => _isHorizontalScrollVisibleHelper.Value;

    /// <summary>
    /// With a vertical maximum of 600, setting 700 stores 600 and setting -5 stores 0.
    /// </summary>
    public double VerticalOffset
    {
        get => _verticalOffset;
        set
        {
            value = FrameworkExtensions.Clamp(value, 0d, _verticalMaximum);
            this.RaiseAndSetIfChanged(ref _verticalOffset, value);
        }
    }

    public double HorizontalOffset
    {
        get => _horizontalOffset;
        set
        {
            value = FrameworkExtensions.Clamp(value, 0d, HorizontalMaximum);
            this.RaiseAndSetIfChanged(ref _horizontalOffset, value);
        }
    }

    /// <summary>
    /// Only the Extent/ViewPort subscription sets this, and HorizontalOffset reads it for its
    /// clamp.
    /// </summary>
    public double HorizontalMaximum
    {
        get => _horizontalMaximum;
        private set => this.RaiseAndSetIfChanged(ref _horizontalMaximum, value);
    }

    public double VerticalMaximum
    {
        get => _verticalMaximum;
        private set => this.RaiseAndSetIfChanged(ref _verticalMaximum, value);
    }

    public SKSize Extent
    {
        get => _extent;
        set => this.RaiseAndSetIfChanged(ref _extent, value);
    }

    public SKSize ViewPort
    {
        get => _viewPort;
        set => this.RaiseAndSetIfChanged(ref _viewPort, value);
    }

    protected readonly CompositeDisposable _disposables = new CompositeDisposable();

    public ScrollViewModel()
    {
        // WhenAnyValue also emits the current pair when subscribed, so the maxima start in step
        // with the sizes. For example, an extent of 1000x800 in a 400x900 viewport gives a
        // horizontal maximum of 600 and a vertical maximum of 0, because a viewport taller than
        // the content leaves nothing to scroll.
        this.WhenAnyValue(o => o.Extent, o => o.ViewPort)
            .Subscribe(_ =>
            {
                var horizontalMaximum = Math.Max(Extent.Width - ViewPort.Width, 0f);
                var verticalMaximum = Math.Max(Extent.Height - ViewPort.Height, 0f);
                // The maxima are stored before the offsets are reassigned so that the clamps use
                // the new bounds. Shrinking the extent from 1000 to 500 wide, with a 400 viewport
                // and an offset of 550, pulls the offset back to 100.
                HorizontalMaximum = horizontalMaximum;
                VerticalMaximum = verticalMaximum;
                HorizontalOffset = FrameworkExtensions.Clamp(HorizontalOffset, 0d, HorizontalMaximum);
                VerticalOffset = FrameworkExtensions.Clamp(VerticalOffset, 0d, VerticalMaximum);
            })
            .DisposeWith(_disposables);

        // A bar shows whenever its axis has any overflow, that is, a nonzero maximum.
        _isHorizontalScrollVisibleHelper = this.WhenAnyValue(o => o.HorizontalMaximum)
            .Select(o => o != 0d)
            .ToProperty(this, x => x.IsHorizontalScrollVisible)
            .DisposeWith(_disposables);

        _isVerticalScrollVisibleHelper = this.WhenAnyValue(o => o.VerticalMaximum)
            .Select(o => o != 0d)
            .ToProperty(this, x => x.IsVerticalScrollVisible)
            .DisposeWith(_disposables);
    }

    /// <summary>
    /// Ends the recompute subscription and both visibility helpers, so later size changes no longer
    /// update the maxima or visibility.
    /// </summary>
    public void Dispose()
    {
        _disposables?.Dispose();
    }
}
