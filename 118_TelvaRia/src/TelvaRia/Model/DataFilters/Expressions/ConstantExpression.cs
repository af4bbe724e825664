/*
 * A leaf node wrapping a single filter; Clone makes a new node but keeps the same filter instance.
 */
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Model.DataFilters.Expressions;

public class ConstantExpression : ReportExpression
{
    public IFilter Value { get; }

    public ConstantExpression(IFilter value)
    {
        Value = value;
    }

    public override ReportExpression Clone()
    {
        return new ConstantExpression(Value) { IsGroup = IsGroup };
    }
}
