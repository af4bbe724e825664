/*
 * Turns a list of expression strings and a source into a list of throwing report results in one
 * asynchronous call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Baseball.Consolidated.Reports;

namespace Pelberia.Api.Commands.Baseball
{
	public interface IThrowingReportCommands
	{
		Task<List<ThrowingReportResult>> GenerateReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
	}
}
