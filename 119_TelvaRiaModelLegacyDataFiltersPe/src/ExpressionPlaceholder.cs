/*
 * Pairs a name with a report expression tree; SerializableReportFilter keeps a list of these.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class ExpressionPlaceholder
    {
        public string Name { get; set; }

        public IReportExpression Expression { get; set; }

        public ExpressionPlaceholder() { }
    }
}
