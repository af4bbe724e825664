/*
 * Picks one field of a ShotStat by the parameter name and formats it, counts as plain text and the
 * two shares as percentages.
 */
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Controls.Converters;

public class ShotStatToStringConverter : StatToStringConverterBase<ShotStat>
{
    protected override string ConvertStat(ShotStat stat, string parameter)
    {
        // Any other parameter gives null.
        return parameter switch
        {
            "Possessions"         => stat.Possessions.ToString(),
            "PossessionPercentage"  => ToPercentageString(stat.PossessionPercentage),
            "AdjustedFGPercentage"  => ToPercentageString(stat.AdjustedFGPercentage),
            _                     => null,
        };
    }
}
