/*
 * A report expression tree node that joins Left and Right sub-expressions with an Operator, and
 * either side may itself be another binary node.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class BinaryExpressionLegacy : ReportExpressionLegacy
    {
        public Operator Op { get; set; }

        public IReportExpression Left { get; set; }

        public IReportExpression Right { get; set; }

        public BinaryExpressionLegacy(Operator op, IReportExpression left, IReportExpression right)
        {
            Op = op;
            Left = left;
            Right = right;
        }
    }
}
