/*
 * Maps the play-type columns of a per-game stats row to link parameters with the ByPlayType column
 * type.
 */
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.App.Converters;

public class GameRowPlayTypeLinkCommandParameterConverter : GameRowLinkCommandParameterConverterBase<GameValuePlayTypeStat, PlayTypeStat, PlayTypeGameStats>
{
    /// <summary>
    /// The base Convert puts this value into every parameter this converter builds.
    /// </summary>
    protected override TagReportColumnType ColumnType => TagReportColumnType.ByPlayType;

    /// <summary>
    /// The report id comes straight from the chosen team total's Id.
    /// </summary>
    protected override PossessionReportId? GetPossessionReportId(PlayTypeStat stat)
    {
        return stat.Id;
    }

    protected override GameValue<PlayTypeStat>? GetStat(PlayTypeGameStats statsGroup, string statName)
    {
        if (statsGroup == null)
        {
            return null;
        }

        // statName is the converter parameter text and must match one of these spellings exactly,
        // including case. For example, "transition" in lowercase returns null, and so does a null
        // name.
        switch (statName)
        {
            case "Transition":
                return statsGroup.Transition;
            case "SpotUp":
                return statsGroup.SpotUp;
            case "PRBallHandler":
                return statsGroup.PRBallHandler;
            case "PRBRollMan":
                return statsGroup.PRBRollMan;
            case "PostUp":
                return statsGroup.PostUp;
            case "Isolation":
                return statsGroup.Isolation;
            case "HandOff":
                return statsGroup.HandOff;
            case "OffScreen":
                return statsGroup.OffScreen;
            case "Cut":
                return statsGroup.Cut;
            case "Miscellaneous":
                return statsGroup.Miscellaneous;
            default:
                return null;
        }
    }
}
