/*
 * Holds one flat row of player data: identifiers, first and last name, season, league and team,
 * all stored as strings except IID.
 */
namespace LanvaLix.Basketball.PlayerMapingReports;
public class PlayerMappingReportData
{
    public string GlobalID { get; set; }

    /// <summary>
    /// Unsigned, so it cannot hold a negative value.
    /// </summary>
    public uint IID { get; set; }

    public string IDSID { get; set; }

    public string LastName { get; set; }

    public string FirstName { get; set; }

    public string Season { get; set; }

    public string LeagueName { get; set; }

    public string TeamName { get; set; }
}
