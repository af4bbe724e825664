/*
 * Picks one field of a PlayTypeStat by the parameter name and formats it: count as plain text,
 * share as percentage, Ppp to three decimals.
 */
using TelvaRia.Model.Reporting;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Controls.Converters;

public class PlayTypeStatToStringConverter : StatToStringConverterBase<PlayTypeStat>
{
    protected override string ConvertStat(PlayTypeStat stat, string parameter)
    {
        // Unknown names give null.
        return parameter switch
        {
            "Possessions"        => stat.Possessions.ToString(),
            "PossessionPercentage" => ToPercentageString(stat.PossessionPercentage),
            "Ppp"                => ToNumberString(stat.Ppp, "N3"),
            _                    => null,
        };
    }
}
