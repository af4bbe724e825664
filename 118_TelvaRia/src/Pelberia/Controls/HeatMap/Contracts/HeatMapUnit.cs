/*
 * Units for heat map sizes: None is 0, then px 1, cm 2, ft 3, Meter 4.
 */
namespace Pelberia.Controls.HeatMap.Contracts
{
	public enum HeatMapUnit : int
	{
		None = 0,
		px, cm, ft, Meter
	}
}
