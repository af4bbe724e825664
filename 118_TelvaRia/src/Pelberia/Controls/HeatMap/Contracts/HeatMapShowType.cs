namespace Pelberia.Controls.HeatMap.Contracts
{
	public enum HeatMapShowType : int
	{
		/// <summary>
		/// Explicit values; these numbers may be stored or compared, so keep them stable.
		/// </summary>
		Objects = 0,
		ObjectDetails = 1,
		ShootingMainZones = 2,
		ShootingZones = 3,
		ShootingSubZones = 4,
	}
}
