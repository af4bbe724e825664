/*
 * Maps logical operators to a boolean through EnumToBoolConverter, with Or standing for true and
 * And for false.
 */
using TelvaRia.Controls.Converters;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Converters
{
    public class LogicalOperatorToBoolConverter : EnumToBoolConverter<LogicalOperator>
    {
        protected override LogicalOperator TrueValue => LogicalOperator.Or;
        protected override LogicalOperator FalseValue => LogicalOperator.And;
    }
}
