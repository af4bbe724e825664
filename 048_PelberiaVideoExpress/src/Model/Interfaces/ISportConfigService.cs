namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Service to provide sport behavior configurations.
	/// </summary>
	public interface ISportConfigService
	{
		/// <summary>
		/// Gets the sport configuration behavior.
		/// </summary>
		ISportConfig GetConfig();
		/// <summary>
		/// A null leagueID is accepted.
		/// </summary>
		bool IsHighSchoolBasketballLeague(int? leagueID);
	}
}
