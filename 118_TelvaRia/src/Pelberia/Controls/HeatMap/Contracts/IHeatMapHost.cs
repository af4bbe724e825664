/*
 * Contract for a heat map host that exposes its layers, a position grid, a logical rectangle and
 * unit settings, and converts between element pixels and logical coordinates.
 */
using Avalonia;
using System.Collections.Generic;

namespace Pelberia.Controls.HeatMap.Contracts
{
	public interface IHeatMapHost
	{
		Avalonia.Size Size { get; }
		IEnumerable<IHeatMapLayer> AllLayers { get; }
		Rect ElementRect { get; }
		HeatMapUnit HeatMapUnit { get; set; }
		int HeatMapUnitPrecision { get; set; }
		HeatMapShapeType ShapeType { get; }
		LogicalRect LogicalRect { get; }
		double PixelsPerUnit { get; set; }
		HeatMapPossitionGrid PossitionGrid { get; }
		IHeatMapLayer GetLayerByName(string name);
		void PrepareInitializeUI();
		void InitializeUI();

		/// <summary>
		/// The two pairs convert in opposite directions; the Point methods map positions, while the
		/// double methods map single lengths or values.
		/// </summary>
		Point ElementToLogicalPoint(Point elementPoint);
		double ElementToLogicalValue(double pixels);
		Point LogicalToElementPoint(Point logicalPoint);
		double LogicalToElementValue(double value);
	}
}
