/*
 * Abstract base of the expression node classes, holding the shared IsGroup flag.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public abstract class ReportExpressionLegacy : IReportExpression
    {
        public bool IsGroup { get; set; }

        protected ReportExpressionLegacy() { }
    }
}
