/*
 * Per-count values of a count result. They are enumerable and can be read through a
 * balls-and-strikes indexer and through a named property for each of the twelve counts from 0-0 to
 * 3-2.
 */
using System.Collections;

namespace Pelberia.Baseball.Model.DataPanel;
public interface ICountsResult : IEnumerable<ICountReportValue>
{
    ICountReportValue this[int balls, int strikes] { get; }

    ICountReportValue Count00 { get; }
    ICountReportValue Count01 { get; }
    ICountReportValue Count02 { get; }
    ICountReportValue Count10 { get; }
    ICountReportValue Count11 { get; }
    ICountReportValue Count12 { get; }
    ICountReportValue Count20 { get; }
    ICountReportValue Count21 { get; }
    ICountReportValue Count22 { get; }
    ICountReportValue Count30 { get; }
    ICountReportValue Count31 { get; }
    ICountReportValue Count32 { get; }
}
