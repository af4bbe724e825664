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

	}
}
