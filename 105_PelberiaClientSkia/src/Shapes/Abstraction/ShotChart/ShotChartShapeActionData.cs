using System;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

/// <summary>
/// Action data of a shot chart shape: the shot placed on the court, relative to the court frame, and
/// the court it was placed on. A null location and court tell that the shot was removed.
/// </summary>
public class ShotChartShapeActionData(Guid id, ITypedShape shapeSource, ShotLocation? location, ShotChartCourt? court)
    : BaseShapeActionData(id, shapeSource)
{
    public ShotLocation? Location { get; } = location;

    public ShotChartCourt? Court { get; } = court;
}
