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

		// The multigame shot chart's views: the quick view and its 11, 16 and 40 zone layouts.
		QuickView = 5,
		ElevenZones = 6,
		SixteenZones = 7,
		FortyZones = 8,

		// The names the multi-game heat map controls (116) use for the same modes, and its own.
		Default = Objects,
		ObjectsDetailsList = ObjectDetails,
		MainZone = ShootingMainZones,
		Zone = ShootingZones,
		SubZone = ShootingSubZones,
		HeatMapShooting = ShootingMainZones,
		HeatMapShootingZones = ShootingZones,
		HeatMapShootingSubZones = ShootingSubZones,
		Heat = Objects,
		Voronoi = ObjectDetails,
		Shooting = 11,
		ShootingZonesAttemptsPercentage = ShootingZones,
		CellView_ZoneHeatmap_ShootingZone = 13,
		CellView_ZoneHeatmap_FullZone = 14,
		CellView_ZoneHeatmap_ZoneCell = 15,
		Underline = 16,
	}
}
