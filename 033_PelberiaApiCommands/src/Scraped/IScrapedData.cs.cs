/*
 * Declares the commands for batches of scraped data. It is generic over the scraped payload type,
 * which can be any class, and over the entity type it resolves to, which must be an ApiEntity. On
 * top of the inherited read-write commands for ScrapedDataBatch, it adds a filtered paged search,
 * Resync variants keyed by a data id, a bulk resync, ignore, a scraper listing, resolution,
 * ingestion and counts of unresolved items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Scraped;
using LanvaLix.Scraped.Core;
using LanvaLix.Scraped.Resolvers;
using System.Threading;

namespace Pelberia.Api.Commands.Scraped
{
	/// <summary>
	/// Commands for ScrapedDataBatch API operations
	/// </summary>
	public interface IScrapedDataCommands<ScrapedType, EntityType> : IReadWriteCommands<ScrapedDataBatch<ScrapedType, EntityType>> 
        where ScrapedType : class where EntityType : ApiEntity
    {
		/// <summary>
		/// Every filter defaults to null. Status and dss are arrays, so one call can carry several
		/// statuses or search specifications.
		/// </summary>
		Task<PagedResponse<ScrapedDataBatch<ScrapedType, EntityType>>> SearchScrapedData(
			uint? sportIid = null,
			uint? leagueIid = null,
			string scraperId = null,
			string scraperUrl = null,
			ScrapedItemStatus[] status = null,
			SearchSpecification[] dss = null,
			int? skip = null,
			int? take = null, CancellationToken cancellationToken = default);

		/// <summary>
		/// The three overloads differ by what goes with the data id: a replacement payload, a
		/// resolution data iid, or only a message. Only the first two accept createAutoRule.
		/// </summary>
		Task<Response> Resync(string dataId, ScrapedType data, bool createAutoRule = false, CancellationToken cancellationToken = default);

		Task<Response> Resync(
			string dataId,
			uint resolutionDataIid,
			bool createAutoRule = false, CancellationToken cancellationToken = default);

		Task<Response> Resync(string dataId, string message = null, CancellationToken cancellationToken = default);

		Task<Response> BulkResync(uint sportIid, uint leagueIid, string scraperId, string scraperUrl,
			Guid? batch = null, Guid? subBatch = null, string message = null, 
			CancellationToken cancellationToken = default);

        Task<Response> ResyncAndCreateNew(string dataId, string message = null, CancellationToken cancellationToken = default);

		Task<Response> Ignore(string dataId, string message = null, CancellationToken cancellationToken = default);

        Task<List<Scraper>> GetScrapers(CancellationToken cancellationToken = default);

		/// <summary>
		/// This member and the two after it take no CancellationToken, unlike the members above.
		/// </summary>
		Task<Response<ResolutionContainer<EntityType>>> ResolveScrapedData(string id);
		Task<Response<IEnumerable<string>>> IngestScrapedData(List<ScrapedDataBatch<ScrapedType, EntityType>> data);
		Task<Response<List<UnresolvedScrappedItemsCount>>> GetUnresolvedScrappedItemsCount(GetUnresolvedScrappedItemsCountQuery query);
    }
}
