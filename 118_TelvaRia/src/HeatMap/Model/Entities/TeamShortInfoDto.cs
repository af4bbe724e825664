/*
 * Plain data carrier for a short team summary with identifiers, names, league and division labels,
 * abbreviations and a logo value, with no logic of its own.
 */
namespace HeatMap.Model.Entities;

public class TeamShortInfoDto
{
    public uint iTeamID { get; set; }

    public uint iIDSTeamID { get; set; }

    public string strTeamName { get; set; }

    public uint iLeagueID { get; set; }

    public string strLeague { get; set; }

    public uint iDivisionID { get; set; }

    public string strDivisionName { get; set; }

    public string strAbbr { get; set; }

    public string strAbbrShortName { get; set; }

    public string strLogoPic { get; set; }
}
