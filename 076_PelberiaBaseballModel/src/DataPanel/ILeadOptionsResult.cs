/*
 * Enumerable count values for the even, ahead and behind lead situations.
 */
using System.Collections;

namespace Pelberia.Baseball.Model.DataPanel;
public interface ILeadOptionsResult : IEnumerable<ICountReportValue>
{
    ICountReportValue Even { get; }
    ICountReportValue Ahead { get; }
    ICountReportValue Behind { get; }
}
