/*
 * Maps the six shot-type columns of a per-game shot row to link parameters with the ByShotType
 * column type, using the same ShotStat types as the shot-distance converter.
 */
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.App.Converters;

public class GameRowShotTypeLinkCommandParameterConverter : GameRowLinkCommandParameterConverterBase<GameValueShotStat, ShotStat, ShotTypeGameStats>
{
    protected override TagReportColumnType ColumnType => TagReportColumnType.ByShotType;

    protected override PossessionReportId? GetPossessionReportId(ShotStat stat)
    {
        return stat.Id;
    }

    protected override GameValue<ShotStat>? GetStat(ShotTypeGameStats statsGroup, string statName)
    {
        if (statsGroup == null)
        {
            return null;
        }

        // The converter parameter text must equal one of these names exactly. For example,
        // "Jumpers" or a null name returns null.
        switch (statName)
        {
            case "Jumper":
                return statsGroup.Jumper;
            case "Floater":
                return statsGroup.Floater;
            case "Dunk":
                return statsGroup.Dunk;
            case "Layup":
                return statsGroup.Layup;
            case "Tip":
                return statsGroup.Tip;
            case "Hook":
                return statsGroup.Hook;
            default:
                return null;
        }
    }
}
