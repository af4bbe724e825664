/*
 * Base for report expression nodes; IsGroup makes the infix builder bracket the node.
 */
namespace TelvaRia.Model.DataFilters.Expressions;

public abstract class ReportExpression
{
    public bool IsGroup { get; set; }

    public abstract ReportExpression Clone();
}
