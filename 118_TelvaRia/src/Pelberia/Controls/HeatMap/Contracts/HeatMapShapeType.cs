/*
 * The shapes a heat map host reports, from Circle (0) to Triangle (3).
 */
namespace Pelberia.Controls.HeatMap.Contracts
{
	public enum HeatMapShapeType : int
	{
		Circle,
		Hexagon,
		Rectangle,
		Triangle,
	}
}
