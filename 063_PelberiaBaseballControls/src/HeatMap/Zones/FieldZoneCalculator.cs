using System;
using System.Linq;
using Avalonia;
using Avalonia.LogicalTree;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Baseball.Controls.HeatMap.Zones;

/// <summary>
/// The field zone of a point in tracking (MLB) feet, as FieldZonesControl asks it for a click: the zone whose
/// shape, as FieldZoneControlFactory draws it on the 614 x 523 canvas, holds the point; Unknown outside them all.
/// </summary>
public sealed class FieldZoneCalculator : IFieldZoneCalculator
{
	public FieldZone CalculateFieldZone(bool isBaseball, double x, double y)
	{
		// The reverse of CoordinatesHelper.Field.ConvertVisualPositionToMlbPosition, on the canvas.
		var point = new Point(
			(x / CoordinatesHelper.Field.TotalWidth(isBaseball) + 0.5) * 614,
			(1 - (y + CoordinatesHelper.Field.YLoggedOffset(isBaseball)) / CoordinatesHelper.Field.TotalHeight(isBaseball)) * 523);

		return FieldZoneControlFactory.Create(isBaseball).GetLogicalDescendants().OfType<Path>()
			.FirstOrDefault(p => p.Data!.FillContains(point)) is { } zone
			? Enum.Parse<FieldZone>(zone.Name!)
			: FieldZone.Unknown;
	}
}
