namespace LanvaLix.Basketball
{
	/// <summary>
	/// List of compatetions with their definitions
	/// </summary>
    public class SeasonWithCompetitionDefinitions
    {
	    /// <summary>
	    /// Season information
	    /// </summary>
	    public BasicMonikerRef Season { get; set; }

	    /// <summary>
	    /// List of compatetions with their definitions
	    /// </summary>
	    public BasketballCompetitionDefinitionRef[] CompetitionDefinitions { get; set; }
    }
}
