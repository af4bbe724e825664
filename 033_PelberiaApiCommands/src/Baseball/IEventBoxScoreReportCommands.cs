/*
 * Generates event box score results from a list of expressions and a Source in two forms, plain
 * and user-scoped. Both forms take identical parameters and return whole lists rather than pages.
 */
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball;

public interface IEventBoxScoreReportCommands
{
    Task<List<EventBoxscoreReportResult>> GenerateReport(
        List<string> expressions,
        Source source,
        CancellationToken cancellationToken = default);

    Task<List<EventBoxscoreReportResult>> GenerateUserScopedReport(
        List<string> expressions,
        Source source,
        CancellationToken cancellationToken = default);
}
