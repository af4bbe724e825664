using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;

namespace TelvaRia.Controls.HeatMap;

/// <summary>
/// The heat map's pan and zoom frame: its child is scaled by Zoom and moved by Offset (in this
/// control's pixels). With EnableInput the wheel zooms around the pointer and a left drag pans;
/// the child never leaves the frame, and Zoom stays between 1 and MaxZoom.
/// </summary>
public class ZoomBorder : Decorator
{
    public static readonly StyledProperty<double> ZoomProperty =
        AvaloniaProperty.Register<ZoomBorder, double>(nameof(Zoom), 1d);

    public static readonly StyledProperty<Vector> OffsetProperty =
        AvaloniaProperty.Register<ZoomBorder, Vector>(nameof(Offset));

    public static readonly StyledProperty<bool> EnableInputProperty =
        AvaloniaProperty.Register<ZoomBorder, bool>(nameof(EnableInput), true);

    public static readonly StyledProperty<double> MaxZoomProperty =
        AvaloniaProperty.Register<ZoomBorder, double>(nameof(MaxZoom), 8d);

    private Point? _panStart;

    static ZoomBorder()
    {
        ClipToBoundsProperty.OverrideDefaultValue<ZoomBorder>(true);
        BackgroundProperty.OverrideDefaultValue<ZoomBorder>(Brushes.Transparent);
        AffectsArrange<ZoomBorder>(ZoomProperty, OffsetProperty);
    }

    public IBrush Background
    {
        get => GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    public static readonly StyledProperty<IBrush> BackgroundProperty =
        Border.BackgroundProperty.AddOwner<ZoomBorder>();

    public double Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    public Vector Offset
    {
        get => GetValue(OffsetProperty);
        set => SetValue(OffsetProperty, value);
    }

    public bool EnableInput
    {
        get => GetValue(EnableInputProperty);
        set => SetValue(EnableInputProperty, value);
    }

    public double MaxZoom
    {
        get => GetValue(MaxZoomProperty);
        set => SetValue(MaxZoomProperty, value);
    }

    /// <summary>Back to zoom 1 and no offset.</summary>
    public void Reset()
    {
        Zoom = 1;
        Offset = default;
    }

    /// <summary>
    /// Sets the zoom; with keepCenter the point in the middle of the frame stays where it is,
    /// otherwise the top-left point does.
    /// </summary>
    public void AutoSetZoom(double zoom, bool keepCenter)
    {
        var anchor = keepCenter ? new Point(Bounds.Width / 2, Bounds.Height / 2) : new Point();
        ZoomAt(zoom, anchor);
    }

    private void ZoomAt(double zoom, Point anchor)
    {
        zoom = Math.Clamp(zoom, 1, Math.Max(1, MaxZoom));
        // The child point under the anchor: (anchor - offset) / oldZoom; it stays under the anchor.
        var childPoint = (anchor - Offset) / Zoom;
        var offset = anchor - childPoint * zoom;
        Zoom = zoom;
        Offset = Limit(new Vector(offset.X, offset.Y), zoom);
    }

    private Vector Limit(Vector offset, double zoom)
    {
        var minX = Bounds.Width - Bounds.Width * zoom;
        var minY = Bounds.Height - Bounds.Height * zoom;
        return new Vector(Math.Clamp(offset.X, Math.Min(minX, 0), 0), Math.Clamp(offset.Y, Math.Min(minY, 0), 0));
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (Child != null)
        {
            Child.Arrange(new Rect(finalSize));
            Child.RenderTransformOrigin = RelativePoint.TopLeft;
            Child.RenderTransform = new MatrixTransform(Matrix.CreateScale(Zoom, Zoom) * Matrix.CreateTranslation(Offset));
        }
        return finalSize;
    }

    public override void Render(DrawingContext context)
    {
        context.FillRectangle(Background, new Rect(Bounds.Size));
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        if (!EnableInput || e.Handled)
            return;
        ZoomAt(Zoom * (e.Delta.Y > 0 ? 1.2 : 1 / 1.2), e.GetPosition(this));
        e.Handled = true;
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (EnableInput && e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            _panStart = e.GetPosition(this) - Offset;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_panStart is { } start && EnableInput)
        {
            var p = e.GetPosition(this) - start;
            Offset = Limit(new Vector(p.X, p.Y), Zoom);
        }
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        _panStart = null;
    }
}
