/*
 * Holds one court zone: its outline, label position and shot tallies.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;


namespace Pelberia.Client.Controls.ShotChart.Models;

public class Zone
{
	public ShotChartZoning Zoning { get; set; }
	public string Id { get; set; } = null!;
	public SKPath Path { get; set; } = null!;
	public SKPoint LabelPosition { get; set; }
	public int Hits { get; set; }
	public int Attempts { get; set; }
	/// <summary>
	/// Null when there are no attempts, which avoids dividing by zero; 3 hits in 4 attempts give
	/// 0.75.
	/// </summary>
	public double? Efficiency => this.Attempts == 0 ? null : this.Hits / (double)this.Attempts;

	public bool Contains(SKPoint point) => this.Path.Contains(point.X, point.Y);
}
