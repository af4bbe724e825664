/*
 * Configures the shared range-filter conversion for PitchCountFilter: the base class supplies the
 * logic, and this class gives the "pitchercount" keyword and writes each bound with int.ToString.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class PitchCountExpressionConverter : RangeFilterExpressionConverter<PitchCountFilter, int>
{
    protected override string ExpressionKeyword => "pitchercount";

    protected override string FormatValue(int value)
    {
        return value.ToString();
    }
}
