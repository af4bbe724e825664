/*
 * Maps the short, medium and long distance columns of a per-game shot row to link parameters with
 * the ByShotDistance column type.
 */
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.App.Converters;

public class GameRowShotDistanceLinkCommandParameterConverter : GameRowLinkCommandParameterConverterBase<GameValueShotStat, ShotStat, ShotDistanceGameStats>
{
    protected override TagReportColumnType ColumnType => TagReportColumnType.ByShotDistance;

    /// <summary>
    /// Uses the Id of the chosen team's ShotStat total.
    /// </summary>
    protected override PossessionReportId? GetPossessionReportId(ShotStat stat)
    {
        return stat.Id;
    }

    protected override GameValue<ShotStat>? GetStat(ShotDistanceGameStats statsGroup, string statName)
    {
        if (statsGroup == null)
        {
            return null;
        }

        // Names must match exactly, including case. Any other name, or a null name, returns null
        // and no link parameter is built.
        switch (statName)
        {
            case "ShortDistance":
                return statsGroup.ShortDistance;
            case "MediumDistance":
                return statsGroup.MediumDistance;
            case "LongDistance":
                return statsGroup.LongDistance;
            default:
                return null;
        }
    }
}
