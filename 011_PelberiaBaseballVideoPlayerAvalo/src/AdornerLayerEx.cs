using Avalonia;
using Avalonia.Controls.Primitives;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// The adorner layer of the full-screen video: with <see cref="UseDefaultArrange"/> off, its
/// adorners fill the whole layer instead of following the elements they adorn.
/// </summary>
public class AdornerLayerEx : AdornerLayer
{
    public bool UseDefaultArrange { get; set; } = true;

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (UseDefaultArrange)
        {
            return base.ArrangeOverride(finalSize);
        }

        foreach (var child in Children)
        {
            child.Arrange(new Rect(finalSize));
        }

        return finalSize;
    }
}
