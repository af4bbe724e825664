namespace LanvaLix.Sport
{
	/// <summary>
	/// Values are numbered explicitly, so stored numbers keep their meaning if the list is
	/// reordered.
	/// </summary>
	public enum ExternalSourceType
	{
		Unknown = 0,
		TrackMan = 1,
		Yakkertech = 2,
		FlightScope = 3,
		SportRadar = 4,
		Salesforce = 5,
		ESPN = 6,
		HawkEye = 7,
		SynergyPitchCharts = 8,

		// Named by the data builders and converters of 077.
		Gambit = 9,
		GameTracker = 10,
		IntakeForm = 11,
		Statcrew = 12,

		// Named by the games data service of 003: the id of the player a game player stands for.
		ReferenceId = 13,
	}
}
