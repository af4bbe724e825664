/*
 * Strike-count values: enumerable, indexed by strikes, with two strikes also named.
 */
using System.Collections;

namespace Pelberia.Baseball.Model.DataPanel;
public interface IStrikesResult : IEnumerable<ICountReportValue>
{
    public ICountReportValue this[int strikes] { get; }

    public ICountReportValue Strikes2 { get; }
}
