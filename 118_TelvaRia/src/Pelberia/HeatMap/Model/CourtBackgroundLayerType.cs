/*
 * Court layout kinds; CM and CW equal CollegeMan and CollegeWoman.
 */
namespace Pelberia.HeatMap.Model
{
	public enum CourtBackgroundLayerType : int
	{
		NBA,
		CollegeMan,
		CollegeWoman,
		FIBA,
		FIBA2009,
		CM = CollegeMan,
		CW = CollegeWoman
	}
}
