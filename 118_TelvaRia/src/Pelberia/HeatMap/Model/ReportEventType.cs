/*
 * Report event categories with explicit integer codes; the numbering has gaps, such as 4 and 6 to
 * 18.
 */
namespace Pelberia.HeatMap.Model
{
	public enum ReportEventType : int
	{
		Overall = 1,
		OverallShots = 2,
		OverallSingleDouble = 3,
		OverallHalfCourt = 5,

		ISO = 19,
		PRBH = 20,
		PostUp = 21,
		PRRM = 22,
		SpotUp = 23,
		OffScreen = 24,
		HandOff = 25,
		Cut = 26,
		OffReb = 27,

		Transition = 28,
		Misc = 29,
	}
}
