/*
 * Four report kinds, player or team by offense or defense, labelled through the project's own
 * Display attribute.
 */
namespace TelvaRia.Model.Reporting;

using TelvaRia.Model.Utils;

public enum ReportType
{
    [Display("Player Offensive")]
    PlayerOffensive,
    [Display("Player Defensive")]
    PlayerDefensive,
    [Display("Team Offensive")]
    TeamOffensive,
    [Display("Team Defensive")]
    TeamDefensive
}
