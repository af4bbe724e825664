/*
 * A zone is visible only when hasShots is true and fga lies in the inclusive range, with a null
 * Min or Max leaving that side open; for example, fga 5 with Max 4 is hidden.
 */
using System;
using TelvaRia.Model;
using Pelberia.Controls.Converters;

namespace TelvaRia.Controls.HeatMap.Converters;

public class HeatMapZoneVisibilityConverter : FuncValuesConverter<bool, int, Range<int>, bool>
{
    public HeatMapZoneVisibilityConverter() : base(Convert)
    {
    }

    private static bool Convert(bool hasShots, int fga, Range<int> attemptsOption)
    {
        return hasShots && (fga >= (attemptsOption.Min ?? int.MinValue)) && (fga <= (attemptsOption.Max ?? int.MaxValue));
    }
}
