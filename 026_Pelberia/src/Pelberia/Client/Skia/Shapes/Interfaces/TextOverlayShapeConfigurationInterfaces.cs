using Pelberia.Client.Skia.Shapes.Abstraction;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

// The text overlay's outline and line shape configurations, as the configuration view models,
// the property groups and the serializers use them.

/// <summary>A dashed-outline rectangle with a control point.</summary>
public interface IOutlinedRectangleConfiguration : IDashedOutlineConfiguration,
                                                   IShapeConfigurationWithBorder,
                                                   IShapeConfigurationWithBorderThickness,
                                                   IShapeConfigurationWithFill,
                                                   IShapeConfigurationWithFillStyle,
                                                   IShapeConfigurationWithControlPoint
{
}

/// <summary>A dashed-outline circle with a control point.</summary>
public interface ICircleConfiguration : IDashedOutlineConfiguration,
                                        IShapeConfigurationWithBorder,
                                        IShapeConfigurationWithBorderThickness,
                                        IShapeConfigurationWithFill,
                                        IShapeConfigurationWithFillStyle,
                                        IShapeConfigurationWithControlPoint
{
}

/// <summary>A dashed-outline region through a list of points.</summary>
public interface IRegionConfiguration : IDashedOutlineConfiguration,
                                        IMultilineLineBaseShapeConfiguration,
                                        IShapeConfigurationWithBorder,
                                        IShapeConfigurationWithBorderThickness,
                                        IShapeConfigurationWithFill,
                                        IShapeConfigurationWithFillStyle
{
}

/// <summary>A line of the text overlay.</summary>
public interface ITextOverlayLineShapeConfiguration : ITextOverlayShapeConfiguration, ILineBaseShapeConfiguration
{
}

/// <summary>An angle (two legs meeting at a curve point) of the text overlay.</summary>
public interface ITextOverlayAngleShapeConfiguration : ITextOverlayShapeConfiguration, ILineBaseShapeConfiguration
{
}

/// <summary>A line through several points of the text overlay.</summary>
public interface ITextOverlayMultiLineShapeConfiguration : ITextOverlayLineShapeConfiguration, IMultilineLineBaseShapeConfiguration
{
}
