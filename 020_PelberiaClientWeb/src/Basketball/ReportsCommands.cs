/*
 * Asks the basketball web API for a combined possession report. The expressions descriptor is
 * POSTed, and the reply is read as a list of PossessionReport.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix.Basketball;

namespace Pelberia.Client.Web.Basketball
{
	public class ReportsCommands : IReportsCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public ReportsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// The path reports/pbpscombined is passed to the URI builder as one string containing its
		/// own slash, rather than as two segments.
		/// </summary>
		public Task<List<PossessionReport>> GeneratePbpsCombinedReport(ReportExpressionsDescriptor expressionsDescriptor, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BasketballBaseAddress, "reports/pbpscombined");

			return this.webApiClient.Post<ReportExpressionsDescriptor, List<PossessionReport>>(requestUrl, expressionsDescriptor, cancellationToken);
		}
	}
}
