/*
 * One report cell: a count and a percentage, both of them settable.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public interface ICountReportValue
{
    int Count { get; set; }
    double Percentage { get; set; }
}
