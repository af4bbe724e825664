/*
 * Produces a list of possession reports from a single expressions descriptor.
 */
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix.Basketball;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public interface IReportsCommands
	{
		Task<List<PossessionReport>> GeneratePbpsCombinedReport(ReportExpressionsDescriptor expressionsDescriptor, CancellationToken cancellationToken = default);
	}
}
