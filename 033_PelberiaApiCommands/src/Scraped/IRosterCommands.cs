/*
 * Declares roster commands over scraped data batches. Batches are read by scraper URL and
 * execution window, resolved entities are read by data id, a batch's status is updated, and a
 * window can be resynced. SportIid is set on the instance rather than passed to each call.
 */
using LanvaLix;
using LanvaLix.Scraped.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped;

/// <summary>
/// ScrapedType is constrained to a reference type and EntityType to ApiEntity.
/// </summary>
public interface IRosterCommands<ScrapedType, EntityType>
    : IReadOnlyCommands<ScrapedDataBatch<ScrapedType, EntityType>>
    where ScrapedType : class
    where EntityType : ApiEntity
{
    /// <summary>
    /// Settable, so it holds state on the command object; none of the methods below takes a sport
    /// parameter.
    /// </summary>
    uint? SportIid { get; set; }

    /// <summary>
    /// The URL may be null under nullable annotations, but both execution times are required.
    /// </summary>
    Task<Response<List<ScrapedDataBatch<ScrapedType, EntityType>>>> GetScrapedDataByRequest(
        string? fullScraperUrl,
        DateTime executionStart,
        DateTime executionEnd,
        CancellationToken cancellationToken = default);

    Task<Response<PlayerResolvedEntities>> GetResolvedEntities(
        string dataId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The message is optional and null by default.
    /// </summary>
    Task<Response> UpdateStatus(string dataId, RosterStatus status, string? message = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same URL and time window as GetScrapedDataByRequest, and returns only a status
    /// Response.
    /// </summary>
    Task<Response> ReSync(
        string? fullScraperUrl,
        DateTime executionStart,
        DateTime executionEnd,
        CancellationToken cancellationToken = default);
}
