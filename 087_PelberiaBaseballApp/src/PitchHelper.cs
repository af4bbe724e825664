using System.Collections;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.App;

/// <summary>
/// Projections of tracked pitch coordinates (x across the plate seen from the catcher, y up, z the
/// depth toward the pitcher) for the pitch charts.
/// </summary>
internal static class PitchHelper
{
	/// <summary>
	/// Projects the points onto the plate's front plane as seen from the viewpoint: the depth drops
	/// out, and from the pitcher's side x is mirrored. Several points give their centre; none gives
	/// a NaN point.
	/// </summary>
	public static Point GetProjectionOnFrontPlane(PitchViewPoint viewPoint, IList[] points)
	{
		if (points.Length == 0)
			return new Point(double.NaN, double.NaN);

		double x = points.Average(p => (double)p[0]);
		double y = points.Average(p => (double)p[1]);
		return new Point(viewPoint == PitchViewPoint.Pitcher ? -x : x, y);
	}
}
