using Pelberia;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt;

/// <summary>
/// Converts a DoubleTrapFilter facets group to an OData-compatible expression syntax.
/// </summary>
public sealed class DoubleTrapFilterExpressionConverter : DataFilterExpressionConverter<DoubleTrapFilter, DataFilterStringExpression>
{
    /// <summary>
    /// Gets the OData expression representation for the specified DoubleTrap params.
    /// </summary>
    /// <param name="filter">
    /// An instance of a DoubleTrapFilter.
    /// </param>
    /// <returns>
    /// A DataFilterExpressionString describing the filter conditions in OData syntax.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// Thrown if the provided filter instance is null.
    /// </exception>
    public override DataFilterStringExpression GetExpression(DoubleTrapFilter filter)
    {
        // Fails fast on a null filter before the selection is read.
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        // Each selected option becomes one bracketed AND term, and the terms are ORed, so
        // selecting both matches either kind of play.
        return DataFilterStringExpression.Or(filter.Selected.Select(e => GetSingleExpression(e.Value)).ToArray(), true);
    }

    private string GetSingleExpression(FiltrationDefenseHalfCourt filtrationItem)
    {
        // The two options differ only in the play code; both also require harddoubled eq true.
        return filtrationItem switch
        {
            FiltrationDefenseHalfCourt.HardDouble => DataFilterStringExpression
                .And("play eq 260", "harddoubled eq true"),
            FiltrationDefenseHalfCourt.Trap => DataFilterStringExpression
                .And("play eq 137", "harddoubled eq true"),
            _ => throw new NotSupportedException<FiltrationDefenseHalfCourt>(filtrationItem)
        };
    }
}
