/*
 * Contract for an unpaged list of PracticeEventBoxScoreReportResult built from expression strings
 * and a Source.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPracticeEventBoxScoreReportCommands
    {
        Task<List<PracticeEventBoxScoreReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
