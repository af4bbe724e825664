using System;
using Avalonia;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
///     An item that describes the width of the <see cref="TitledControlBase.TitleControl"/>.
/// </summary>
public class TitleWidthDefinition : AvaloniaObject
{
    /// <summary>
    /// Negative values are treated as 0 when the width is computed.
    /// </summary>
    public static readonly StyledProperty<double> MinWidthProperty =
        AvaloniaProperty.Register<TitleWidthDefinition, double>(
            nameof(MinWidth),
            defaultValue: 0D);

    /// <summary>
    /// Defaults to 1 with PercentageFromParent, which means the full parent width.
    /// </summary>
    public static readonly StyledProperty<TitleWidth> WidthProperty =
        AvaloniaProperty.Register<TitleWidthDefinition, TitleWidth>(
            nameof(Width),
            new TitleWidth(1, SizingUnitType.PercentageFromParent));

    /// <summary>
    ///     Gets or sets the minimum width constraint of the <see cref="TitledControlBase.TitleControl"/>.
    /// </summary>
    public double MinWidth
    {
        get => GetValue(MinWidthProperty);
        set => SetValue(MinWidthProperty, value);
    }

    /// <summary>
    ///     Gets or sets the width of the <see cref="TitledControlBase.TitleControl"/>.
    /// </summary>
    public TitleWidth Width
    {
        get => GetValue(WidthProperty);
        set => SetValue(WidthProperty, value);
    }
}

/// <summary>
///     Provides extension methods for <see cref="TitleWidthDefinition"/>.
/// </summary>
public static class TitleWidthDefinitionExtensions
{
    /// <summary>
    /// Computes the width of the <see cref="TitleWidthDefinition"/> using the specified parent size.
    /// </summary>
    /// <param name="titleWidthDefinition">The <see cref="TitleWidthDefinition"/>.</param>
    /// <param name="parentSize">The parent size.</param>
    /// <returns>The <see cref="double"/> width.</returns>
    /// <exception cref="NotSupportedException">The sizing unit type is not supported.</exception>
    public static double GetWidth(this TitleWidthDefinition titleWidthDefinition, double parentSize)
    {
        switch (titleWidthDefinition.Width.GridUnitType)
        {
            // Stretch subtracts Value from the parent size. With a parent of 300, Value 100 and
            // MinWidth 150, the result is max(200, 150) = 200.
            case SizingUnitType.PixelFromParent:
                var minWidthForStretch = Math.Max(titleWidthDefinition.MinWidth, 0);
                return Math.Max(parentSize - titleWidthDefinition.Width.Value, minWidthForStretch);
            // Value is a fraction, not a percent number. With a parent of 400, Value 0.25 and
            // MinWidth 120, the result is max(100, 120) = 120.
            case SizingUnitType.PercentageFromParent:
                var minWidthForPercentage = Math.Max(titleWidthDefinition.MinWidth, 0);
                return Math.Max(parentSize * titleWidthDefinition.Width.Value, minWidthForPercentage);
            default:
                throw new
                    NotSupportedException($"Case not supported: {titleWidthDefinition.Width.GridUnitType}");
        }
    }
}
