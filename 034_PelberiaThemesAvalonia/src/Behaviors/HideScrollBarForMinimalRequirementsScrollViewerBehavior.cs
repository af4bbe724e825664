/*
 * Shows each scroll bar of a ScrollViewer only when there is at least one unit to scroll along
 * that axis, and hides it otherwise. While the viewer is in the visual tree, both viewport changes
 * and changes to ScrollBarMaximum call Refresh, which sets both axes from the current maximum.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Xaml.Interactivity;
using Avalonia.Layout;


namespace Pelberia.Themes.Avalonia.Behaviors;
public class HideScrollBarForMinimalRequirementsScrollViewerBehavior : Behavior<ScrollViewer>
{
    protected override void OnAttachedToVisualTree()
    {
        base.OnAttachedToVisualTree();
        AssociatedObject.EffectiveViewportChanged += AssociatedObject_EffectiveViewportChanged;
        AssociatedObject.PropertyChanged += AssociatedObject_PropertyChanged;
    }

    private void AssociatedObject_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property.Name == ScrollViewer.ScrollBarMaximumProperty.Name)
        {
            Refresh();
        }
    }

    private void AssociatedObject_EffectiveViewportChanged(object? sender, EffectiveViewportChangedEventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        // A maximum below 1 counts as nothing to scroll, which hides bars caused by sub-pixel
        // overflow. For example, a maximum of 0.5 gives Hidden, while 1 or more gives Auto.
        if (GetVerticalScrollBarMaximum() < 1)
        {
            AssociatedObject.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
        else
        {
            AssociatedObject.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        if (GetHorizontalScrollBarMaximum() < 1)
        {
            AssociatedObject.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
        else
        {
            AssociatedObject.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }

    private double GetVerticalScrollBarMaximum()
    {
        // The property getter is called directly to read the maximum as a Vector. Y is the
        // vertical maximum, and the sibling method reads X for the horizontal one.
        return ScrollViewer.ScrollBarMaximumProperty.Getter(AssociatedObject).Y;
    }

    private double GetHorizontalScrollBarMaximum()
    {
        return ScrollViewer.ScrollBarMaximumProperty.Getter(AssociatedObject).X;
    }

    protected override void OnDetachedFromVisualTree()
    {
        AssociatedObject.EffectiveViewportChanged -= AssociatedObject_EffectiveViewportChanged;
        AssociatedObject.PropertyChanged -= AssociatedObject_PropertyChanged;
        base.OnDetachedFromVisualTree();
    }
}
