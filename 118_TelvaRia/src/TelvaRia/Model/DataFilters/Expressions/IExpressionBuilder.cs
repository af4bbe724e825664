/*
 * Turns a report expression into its string form.
 */
namespace TelvaRia.Model.DataFilters.Expressions
{
    public interface IExpressionBuilder
    {
        string Build(ReportExpression expression);
    }
}
