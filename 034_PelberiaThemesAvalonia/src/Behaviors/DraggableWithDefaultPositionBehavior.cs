/*
 * Positions a draggable element from up to four optional edge offsets until the element has a
 * user-preferred position, after which the base behavior's own positioning takes over. Each of the
 * four styled properties re-runs SetPosition when it changes. SetPosition chooses between the base
 * path and the default path on every call, so once a preferred position exists, later changes to
 * the offsets have no visible effect.
 */
using Avalonia;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class DraggableWithDefaultPositionBehavior : DraggableBehavior
{
    public static readonly StyledProperty<double?> LeftProperty = AvaloniaProperty.Register<DraggableWithDefaultPositionBehavior, double?>(
        "Left");
    public static readonly StyledProperty<double?> TopProperty = AvaloniaProperty.Register<DraggableWithDefaultPositionBehavior, double?>(
        "Top");
    public static readonly StyledProperty<double?> RightProperty = AvaloniaProperty.Register<DraggableWithDefaultPositionBehavior, double?>(
        "Right");
    public static readonly StyledProperty<double?> BottomProperty = AvaloniaProperty.Register<DraggableWithDefaultPositionBehavior, double?>(
        "Bottom");

    static DraggableWithDefaultPositionBehavior()
    {
        // One static handler serves all four offsets, so changing any of them recomputes the whole
        // position rather than a single axis.
        LeftProperty.Changed.AddClassHandler<DraggableWithDefaultPositionBehavior>(OnMarginsChanged);
        TopProperty.Changed.AddClassHandler<DraggableWithDefaultPositionBehavior>(OnMarginsChanged);
        RightProperty.Changed.AddClassHandler<DraggableWithDefaultPositionBehavior>(OnMarginsChanged);
        BottomProperty.Changed.AddClassHandler<DraggableWithDefaultPositionBehavior>(OnMarginsChanged);
    }

    private static void OnMarginsChanged(DraggableWithDefaultPositionBehavior sender, AvaloniaPropertyChangedEventArgs args)
    {
        sender?.SetPosition();
    }

    public double? Left
    {
        get => GetValue(LeftProperty);
        set => SetValue(LeftProperty, value);
    }

    public double? Top
    {
        get => GetValue(TopProperty);
        set => SetValue(TopProperty, value);
    }

    public double? Right
    {
        get => GetValue(RightProperty);
        set => SetValue(RightProperty, value);
    }

    public double? Bottom
    {
        get => GetValue(BottomProperty);
        set => SetValue(BottomProperty, value);
    }

    protected override void SetPosition()
    {
        if (UserPreferredPosition.HasValue)
        {
            base.SetPosition();
            return;
        }

        SetToDefaultPosition();
    }

    private void SetToDefaultPosition()
    {
        if (AssociatedObject == null) return;
        if (Container == null) return;

        double x = 0;
        double y = 0;
        // Top wins over Bottom and Left wins over Right, and an axis with neither offset set stays
        // at 0. For example, Bottom = 20 in a bounding box 300 high gives y = 300 - 20 = 280.
        if (Top.HasValue)
        {
            y = Top.Value;
        }
        else if (Bottom.HasValue)
        {
            y = BoundingBox.Height - Bottom.Value;
        }


        if (Left.HasValue)
        {
            x = Left.Value;
        }
        else if (Right.HasValue)
        {
            x = BoundingBox.Width - Right.Value;
        }

        SetRenderTransform(x, y);
    }
}
