/*
 * Common contract for report expression tree nodes, exposing only a group flag.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public interface IReportExpression
    {
        bool IsGroup { get; set; }
    }
}
