/*
 * Shot chart configuration. It holds zone visibility, the court type as a string, a shot position,
 * a disabled flag and court rotation in quarters, plus rectangle, border and fill settings.
 */
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShotChartShapeConfiguration : IRectangleBaseConfiguration, IShapeConfiguration, IElementActionConfiguration, IShapeConfigurationWithBorder, IShapeConfigurationWithBorderThickness, IShapeConfigurationWithFill
{
    bool ShowZones { get; set; }
    string ShotChartCourtType { get; set; }
    ShotLocation ShotPosition { get; set; }

    bool EnforceDisabled { get; set; }
    int CourtRotationQuarters { get; set; } 
}
