/*
 * Contract returning historical result lists, one method for pitchers and one for batters, each
 * built from expression strings and a Source without paging.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.HistoricalPlayerData;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IHistoricalPlayerDataReportsCommands
    {
        Task<List<HistoricalPitcherDataResult>> GeneratePitcherReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
        Task<List<HistoricalBatterDataResult>> GenerateBatterReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
