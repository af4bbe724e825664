/*
 * Extends the read-write ScrapingRequest commands with paged fetching of next requests and a
 * query-based search. Its UpdateRequestStatus call records the start, end, duration, raw result
 * and status of one request's execution.
 */
using LanvaLix.Scraped.Core;
using System.Threading.Tasks;
using LanvaLix;
using System;

namespace Pelberia.Api.Commands.Scraped
{
	public interface IScrapingRequestCommands : IReadWriteCommands<ScrapingRequest> 
	{
		Task<PagedResponse<ScrapingRequest>> GetNext(int? skip = null, int? take = null);
		
		Task UpdateRequestStatus(
			string id,
			DateTime executionStart,
			DateTime executionEnd,
			uint executionDuration,
			string executionResultRaw,
			ScrapingRequestExecutionStatus executionStatus);

		Task<PagedResponse<ScrapingRequest>> Search(SearchScrapingRequestsQuery query);
	}
}
