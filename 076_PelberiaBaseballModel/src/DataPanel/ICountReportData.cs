/*
 * Count report data: enumerable count results, plus a player count.
 */
using System.Collections;

using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel;
public interface ICountReportData : IReportData, IEnumerable<ICountReportResult>
{
    int PlayersCount { get; }
}
