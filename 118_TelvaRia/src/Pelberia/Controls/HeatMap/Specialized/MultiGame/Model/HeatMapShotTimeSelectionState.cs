namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
	public enum HeatMapShotTimeSelectionState
	{
		/// <summary>
		/// None comes first and takes the default value zero.
		/// </summary>
		TimeSelectionNone,

		TimeSelectionLowest,
		TimeSelectionLow,
		TimeSelectionBelowNormal,

		TimeSelectionNormal,

		TimeSelectionAboveNormal,
		TimeSelectionHigh,

		// The names the shot layer items and the time slider (116) use: no selection, the steps
		// before and after the selected time, and the game-clock windows.
		None = TimeSelectionNone,
		PrevBig, PrevSmall, PrevNone,
		NextBig, NextSmall, NextNone,
		Last6Min, Last5Min, Last25Sec,
		Xto5Min, Xto6Min, XtoLast5Min, XtoLast6Min,

	}
}
